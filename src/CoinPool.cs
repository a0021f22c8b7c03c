/*
 * Keeps a reusable list of coin sprite objects and hands them out in batches, reusing inactive
 * coins before creating new ones. New coins are created as children of the pool's object and stay
 * in the list for reuse. Awake sets the static instance and creates the empty list, so NewCoins
 * can't run before it. DeactivateCoin returns a coin to the pool by clearing its flag and
 * resetting its timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-coin state; active decides whether NewCoins may hand the coin out again.
/// </summary>
public class Coin
{
    public int type;
    public SpriteRenderer spriteRenderer;
    public float time;
    public bool active;
    public float randomizer;
    public GameObject instance;
    public Vector3 origin;
    public float delay;
    public float value;
}

public class CoinsPool : MonoBehaviour
{

    public float randomOriginRadius;
    public Sprite[] coinTypeSprites;
    public float coinScale;
    public AnimationCurve orthogonalDeviation;
    public AnimationCurve speedChange;
    public float speed;
    public static CoinsPool instance;

    private List<Coin> pool;

    void Awake()
    {
        instance = this;
        pool = new List<Coin>();
    }

    public void DeactivateCoin(Coin coin)
    {
        coin.time = 0;
        coin.active = false;
        // Moves the coin to (30, 30), the same spot where newly created coins are placed.
        coin.instance.transform.position = new Vector3(30, 30);
    }


    /// <summary>
    /// Returns exactly qty coins. The first loop takes inactive pooled coins in list order, and the
    /// second creates any shortfall. type must be a valid index into coinTypeSprites.
    /// extraDelayCount runs across both loops, so delays step evenly: qty 3 with delay 0.1 gives 0,
    /// 0.1 and 0.2.
    /// </summary>
    public List<Coin> NewCoins(int qty, float value, int type, Vector3 origin, bool forceCenter, float delay, string sortingLayer, int sortingOrder)
    {
        List<Coin> NewCoins = new List<Coin>(qty);
        int totalGrabbed = 0;
        int extraDelayCount = 0;
        for (int i = 0; i < pool.Count && totalGrabbed < qty; i++)
        {
            Coin c = pool[i];
            if (!c.active)
            {
                totalGrabbed++;
                NewCoins.Add(c);
                c.spriteRenderer.sprite = coinTypeSprites[type];
                c.time = 0;
                c.active = true;
                // Gives a value between -1 and 1 for this coin.
                c.randomizer = UnityEngine.Random.Range(1f, -1f);
                // Unless forceCenter is set, this offsets the start by up to randomOriginRadius on
                // x and y and adds 1 to z.
                c.origin = origin + (forceCenter ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-randomOriginRadius, randomOriginRadius), UnityEngine.Random.Range(-randomOriginRadius, randomOriginRadius), 1));
                c.type = type;
                c.value = value;
                c.delay = delay * extraDelayCount++;
                c.spriteRenderer.sortingLayerName = sortingLayer;
                c.spriteRenderer.sortingOrder = sortingOrder;
            }
        }
        for (int i = 0; i < qty - totalGrabbed; i++)
        {
            Coin c = new Coin();

            c.instance = new GameObject();
            c.instance.transform.SetParent(this.gameObject.transform);
            c.spriteRenderer = c.instance.AddComponent<SpriteRenderer>();
            c.instance.transform.position = new Vector3(30, 30);
            // Scales with the main camera's orthographic size over 5. For example, coinScale 0.2
            // at size 10 gives 0.4 on each axis.
            c.instance.transform.localScale = new Vector3(coinScale * Camera.main.orthographicSize / 5, coinScale * Camera.main.orthographicSize / 5, coinScale * Camera.main.orthographicSize / 5);
            c.spriteRenderer.sprite = coinTypeSprites[type];
            c.time = 0;
            c.active = true;
            c.randomizer = UnityEngine.Random.Range(1f, -1f);
            c.origin = origin + (forceCenter ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-randomOriginRadius, randomOriginRadius), UnityEngine.Random.Range(-randomOriginRadius, randomOriginRadius), 1));
            c.type = type;
            c.value = value;
            c.delay = delay * extraDelayCount++;
            c.spriteRenderer.sortingLayerName = sortingLayer;
            c.spriteRenderer.sortingOrder = sortingOrder;
            NewCoins.Add(c);
            pool.Add(c);
        }

        return NewCoins;
    }
}
