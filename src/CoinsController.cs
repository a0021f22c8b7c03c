/*
 * Animates coins and gems flying from a point into their counters and keeps the counter texts in
 * step. StartAnim takes coins from CoinsPool, and Update moves each coin along a curved path and
 * adds its value on arrival. Once no coin is in flight, the texts are reset to the stored totals.
 * Initialize must run first to set the sorting layer and order passed to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinsController : MonoBehaviour {
    public Text coinsText;
    public Text hardCoinsText;
    public Transform[] coinsTransform;

    private List<Coin> coinsAnim;
    private List<Coin> toDeactivate = new List<Coin>();
    private float coinsf;
    private float hardCoinsf;
    private string layer;
    private int order;

    public void Initialize(string _layer, int _order)
    {
        layer = _layer;
        order = _order;
        coinsf = GeneralStats.coins.content;
        hardCoinsf = GeneralStats.hardCoins.content;
        coinsText.text = Mathf.RoundToInt(coinsf) + "";
        hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + "";
    }

	public void StartAnim(int _coinType, Vector3 _origin, int _qty, bool _forceCenter = false){
		if (coinsAnim == null) {
            coinsAnim = new List<Coin>();
		}

		// At most 50 coins are spawned, and larger amounts stretch the time passed to the pool
		// instead: 120 becomes 50 coins with a time of 2.4.
		float auxtime = 1;
		int auxqty = _qty;
		if (_qty > 50) {
			auxtime = _qty / 50f;
			auxqty = 50;
		}

		coinsAnim.AddRange(CoinsPool.instance.NewCoins (auxqty, auxtime, _coinType, _origin, _forceCenter, 0.01f, layer, order));
	}

	// Update is called once per frame
	void Update () {
		if(coinsAnim != null && coinsAnim.Count > 0){
			for(int i = 0; i < coinsAnim.Count; ++i){



				Coin c = coinsAnim[i];
				if (c.delay > 0) {
					c.delay -= Time.deltaTime;
				} else {
					// coinsTransform is indexed by coin type, 0 for coins and 1 for hard coins,
					// and the target is offset by (20, 20) while this controller sits above y 10.
					c.instance.transform.position = Vector3.Lerp (c.origin, coinsTransform[c.type].transform.position 
                        - (transform.position.y > 10f? new Vector3(20, 20 ,0):Vector3.zero), CoinsPool.instance.speedChange.Evaluate(c.time));
					// (dy, -dx) is perpendicular to the path, so the orthogonalDeviation curve
					// scaled by the coin's randomizer bends each coin into its own arc.
					c.instance.transform.position += new Vector3(c.origin.y - (coinsTransform[c.type].transform.position.y - (transform.position.y > 10f? 20:0)), -(c.origin.x - (coinsTransform[c.type].transform.position.x - (transform.position.y > 10f? 20:0))), 1).normalized * CoinsPool.instance.orthogonalDeviation.Evaluate(CoinsPool.instance.speedChange.Evaluate(c.time)) * c.randomizer;
					// Scale follows the camera's orthographic size relative to 5, keeping the
					// on-screen size steady as the camera zooms.
					c.instance.transform.localScale = CoinsPool.instance.coinScale * Camera.main.orthographicSize / 5f * Vector3.one;
					// An arrived coin is handed to DeactivateCoin and moved to (30, 30). It adds
					// its value to the displayed float sum and bumps its counter's parent to 1.2
					// scale, which the loop below eases back to 1.
					if (c.time > 1) {						
						CoinsPool.instance.DeactivateCoin (c);
						c.instance.transform.position = new Vector3(30, 30, 0);

						//SumQty
						switch (c.type) {
						case 0:
							coinsf += c.value;
							coinsText.text = Mathf.RoundToInt (coinsf) + "";
							WoloAudio.WEvent("collect_material_coins");
							break;
						case 1:
							hardCoinsf += c.value;
							hardCoinsText.text = Mathf.RoundToInt (hardCoinsf) + "";
							WoloAudio.WEvent("collect_mateial_shells");
							break;
						}

                        toDeactivate.Add(c);
                        coinsTransform[c.type].parent.localScale = Vector3.one * 1.2f;
					}
					c.time += Time.deltaTime * CoinsPool.instance.speed;
				}
			}
		}

        // Removal waits until after the loop so coinsAnim is not changed while it is being
        // indexed.
        if(toDeactivate.Count > 0)
        {
            foreach(Coin c in toDeactivate)
            {
                coinsAnim.Remove(c);
            }
            toDeactivate.Clear();
            // With no coin left, the float sums are replaced by the stored totals.
            if(coinsAnim.Count == 0)
            {
                coinsf = GeneralStats.coins.content;
                hardCoinsf = GeneralStats.hardCoins.content;
                coinsText.text = Mathf.RoundToInt(coinsf) + "";
                hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + "";
            }
        }

        for (int i = 0; i < coinsTransform.Length; i++)
        {
            coinsTransform[i].parent.localScale = Vector3.Lerp(coinsTransform[i].parent.localScale, Vector3.one, Time.deltaTime * 10);
        }
	}

    public void SoftRefresh()
    {
        // Skipped while coins fly, so the counters do not jump ahead of them.
        if(coinsAnim == null || coinsAnim.Count == 0)
        {
            coinsf = GeneralStats.coins.content;
            hardCoinsf = GeneralStats.hardCoins.content;
            coinsText.text = Mathf.RoundToInt(coinsf) + "";
            hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + "";
        }
    }

    public void FinishAnimation()
    {

        if(coinsAnim != null)
        {
            for (int i = 0; i < coinsAnim.Count; ++i)
            {
                Coin c = coinsAnim[i];
                CoinsPool.instance.DeactivateCoin(c);
                c.instance.transform.position = new Vector3(30, 30, 0);
            }
            coinsAnim.Clear();
            toDeactivate.Clear();
            if(coinsAnim.Count == 0)
            {
                coinsf = GeneralStats.coins.content;
                hardCoinsf = GeneralStats.hardCoins.content;
                coinsText.text = Mathf.RoundToInt(coinsf) + "";
                hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + "";
            }
            for (int i = 0; i < coinsTransform.Length; i++)
            {
                coinsTransform[i].parent.localScale = Vector3.one;
            }
        }

       
    }

    private void OnDisable()
    {
        // Disabling the object deactivates every flying coin and resets the counters.
        FinishAnimation();
    }
}
