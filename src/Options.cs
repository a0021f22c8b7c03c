/// <summary>
/// The player's settings, kept as prefs.
/// </summary>
public static class Options {
	/// <summary>Signed in to the game services; GameControl signs in at start when set.</summary>
	public static PrefBool connected = new PrefBool ("options_connected", Pref.MergeType.Local, false);
	public static PrefBool music = new PrefBool ("options_music", Pref.MergeType.Local, true);

	/// <summary>
	/// Applies the settings, e.g. after a merged save replaced them.
	/// </summary>
	public static void RefreshOptionsStatic(){
		MelvovexAudio.musicVolume = music.content ? 1 : 0;
	}
}
