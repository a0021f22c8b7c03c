// Stands in for iTween, the third-party tweening script that GameControl and ClientController use
// to tween a float (ValueTo), stop tweens (Stop) and build argument tables (Hash). A small working
// replacement: the tween is a component on the target, stepped by Time.deltaTime each Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInBack, easeOutBack, easeInOutCubic, easeOutBounce }

    float from, to, duration, elapsed;
    EaseType ease;
    Action<float> onUpdate;
    string onComplete;
    bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in args)
            a[entry.Key.ToString()] = entry.Value;

        iTween tween = target.AddComponent<iTween>();
        tween.from = Convert.ToSingle(a["from"]);
        tween.to = Convert.ToSingle(a["to"]);
        tween.duration = a.TryGetValue("time", out object time) ? Convert.ToSingle(time) : 1f;
        tween.ease = EaseType.linear;
        if (a.TryGetValue("easetype", out object e) && e != null)
            tween.ease = e is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        if (a.TryGetValue("onupdate", out object update)) tween.onUpdate = update as Action<float>;
        if (a.TryGetValue("oncomplete", out object complete)) tween.onComplete = complete as string;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.stopped = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        if (elapsed < duration)
        {
            onUpdate?.Invoke(from + (to - from) * Ease(ease, elapsed / duration));
            return;
        }
        stopped = true;
        onUpdate?.Invoke(to);
        // Destroyed before oncomplete, so a tween that oncomplete starts on the same object lives on.
        Destroy(this);
        if (!string.IsNullOrEmpty(onComplete))
            gameObject.SendMessage(onComplete);
    }

    // Eased progress for t in [0, 1]; 0 maps to 0 and 1 to 1, the Back and Bounce shapes
    // overshoot or rebound in between.
    static float Ease(EaseType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case EaseType.easeInOutCubic:
                if (t < 0.5f) return 4 * t * t * t;
                { float u = 2 * t - 2; return u * u * u / 2 + 1; }
            case EaseType.easeInBack: return t * t * ((back + 1) * t - back);
            case EaseType.easeOutBack: { float u = t - 1; return u * u * ((back + 1) * u + back) + 1; }
            case EaseType.easeOutBounce:
                {
                    const float k = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return k * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                    t -= 2.625f / d;
                    return k * t * t + 0.984375f;
                }
            default: return t;
        }
    }
}
