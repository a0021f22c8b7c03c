// Stands in for the game's audio middleware, reached under two names (MelvovexAudio and WoloAudio)
// that are one thing. Nothing is played here and nothing printed (too noisy).
public class MelvovexAudio
{
    public static float musicVolume = 1f;

    public static void WEvent(string name, int a = 0, float b = 1, float c = 1) { }
}

/// <summary>The other name of the same audio middleware.</summary>
public class WoloAudio : MelvovexAudio { }
