/*
 * Runs a loading curtain as a three-phase sequence that `Update` drives through `step`, which is
 * -1 until `Launch` sets it to 0. The start phase counts `time` down from 2 seconds, then pins the
 * curtain at the origin, makes its sprites opaque, runs the caller's action and shows the text.
 * The middle phase waits at least 2 seconds and for the static `finished` flag. The end phase
 * slides the curtain upward, returns input, and destroys the curtain and loading canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class Curtain : MonoBehaviour
{
    private const float startTime = 2;
    private const float minMiddleTime = 2;
    private const float endTime = 1;
    private float time;
    public AnimationCurve startCurve;
    public AnimationCurve endCurve;
    public float startAnimTime;
    public float endAnimTime;
    private float endAnimTimer;
    /// <summary>
    /// Static and cleared by `Launch`; the middle phase cannot end until other code sets it true.
    /// </summary>
    public static bool finished = false;

    public static Curtain instance;
    public Text tex;
    public Canvas loadingCanvas;
    public SpriteRenderer[] spriteRenderers;
    private int step = -1;
    private System.Action middleAction;
    private float startAnimTimer = -1.5f;

    /// <summary>
    /// Sets the static `instance` and restarts the sequence from the start phase.
    /// </summary>
    public void Launch(System.Action _middleAction)
    {
        instance = this;
        step = 0;
        time = startTime;
        finished = false;
        middleAction = _middleAction;
    }

    private void Update()
    {
        switch(step)
        {
            case 0:
                StartPhase();
                break;
            case 1:
                MiddlePhase();
                break;
            case 2:
                EndPhase();
                break;
        }
    }

    private void StartPhase()
    {
        time -= Time.deltaTime;
        startAnimTimer += Time.deltaTime;
        if (time < 0)
        {
            transform.position = new Vector3(0, 0 , 0);
            ++step;
            time = 0;
            foreach (var it in spriteRenderers)
            {
                it.color = new Color(1, 1, 1, 1);
            }
            if(middleAction != null)
            {
                middleAction();
            }
            tex.color = new Color(1, 1, 1, 0.7f);
        }
    }

    private void MiddlePhase()
    {
        time += Time.deltaTime;

        // Both conditions are needed, so the curtain stays at least 2 seconds even if `finished`
        // was set during the start phase.
        if (time > minMiddleTime && finished)
        {
            ++step;
            // The extra 0.1 s lets the slide reach its end before the curtain is destroyed.
            time = endAnimTime + 0.1f;
            tex.color = new Color(1, 1, 1, 0);
            if(GeneralStats.ordersCompleted.content <= 0)
            {
                GameControl.instance.FirstTime();
            }
        }
        if (time < 0)
        {
            ++step;
            time = 2;
            time = endAnimTime + 0.1f;
            tex.color = new Color(1, 1, 1, 0);

        }
    }

    private void EndPhase()
    {
        time -= Time.deltaTime;
        // The y position moves from 0 to 10.32 along `endCurve`; halfway through `endAnimTime` it
        // is 10.32 times the curve's value at 0.5.
        transform.position = new Vector3(0, Mathf.Lerp(0, 10.32f, endCurve.Evaluate(endAnimTimer / endAnimTime)), 0);
        endAnimTimer += Time.deltaTime;
        if ((endAnimTimer/ endAnimTime > 1))
        {
            GameControl.instance.StartAnim();
        }
        // time starts at endAnimTime + 0.1 s, so input returns once the slide is over and the
        // curtain is destroyed 0.1 s later.
        if(time < 0.1f && !GameControl.instance.eventSystem.activeSelf)
        {
            GameControl.instance.AllowItneraction();
        }
        if(time < 0)
        {
            transform.position = new Vector3(0, 10.32f, 0);
            Destroy(gameObject);
            Destroy(loadingCanvas.gameObject);
        }
    }
}
