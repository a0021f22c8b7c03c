// Stands in for the game's audio middleware, reached under two names (MelvovexAudio and WoloAudio)
// that are one thing. Nothing is played here and nothing printed (too noisy): events are only
// recorded, the last few kept.
using System.Collections.Generic;

public class MelvovexAudio
{
    const int kept = 32;
    static readonly List<string> events = new List<string>();

    public static float musicVolume = 1f;

    /// <summary>The names of the last audio events, oldest first.</summary>
    public static IReadOnlyList<string> recentEvents { get { return events; } }

    public static void WEvent(string name, int a = 0, float b = 1, float c = 1)
    {
        if (events.Count == kept) events.RemoveAt(0);
        events.Add(name);
    }
}

/// <summary>The other name of the same audio middleware.</summary>
public class WoloAudio : MelvovexAudio { }
