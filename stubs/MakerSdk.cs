// Stands in for the game maker's shared SDK and services: saved preferences (Pref*), cloud save
// (SaveCentral), remote config (ServerConfigs), the player backend (Octahedron), game services
// sign-in (GCenter), and the Hedron tools (consent, clock, ads). There is no server or cloud here:
// preferences live in PlayerPrefs only, nothing merges, sign-in is a local player.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>A saved value under a PlayerPrefs key. The value is read from PlayerPrefs on every access.</summary>
public abstract class Pref
{
    // How a cloud copy would be merged with the local one; kept for the callers, no cloud here.
    public enum MergeType { Greater, Local }

    public readonly string key;
    public readonly MergeType mergeType;
    public readonly bool cloud;

    protected Pref(string key, MergeType mergeType, bool cloud)
    {
        this.key = key;
        this.mergeType = mergeType;
        this.cloud = cloud;
    }
}

public class PrefInt : Pref
{
    readonly int defaultValue;

    public PrefInt(string key, Pref.MergeType mergeType, int defaultValue, bool cloud = true) : base(key, mergeType, cloud)
    {
        this.defaultValue = defaultValue;
    }

    public int content { get { return PlayerPrefs.GetInt(key, defaultValue); } }

    // sync would push the value to the cloud save; with no cloud it only stores it.
    public void SetValue(int value, bool sync = true) { PlayerPrefs.SetInt(key, value); }

    public void Add(int n) { SetValue(content + n); }
}

public class PrefBool : Pref
{
    readonly bool defaultValue;

    public PrefBool(string key, Pref.MergeType mergeType, bool defaultValue, bool cloud = true) : base(key, mergeType, cloud)
    {
        this.defaultValue = defaultValue;
    }

    public bool content { get { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; } }

    public void SetValue(bool value, bool sync = true) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
}

public class PrefLong : Pref
{
    readonly long defaultValue;

    public PrefLong(string key, Pref.MergeType mergeType, long defaultValue, bool cloud = true) : base(key, mergeType, cloud)
    {
        this.defaultValue = defaultValue;
    }

    public long content
    {
        get
        {
            string s = PlayerPrefs.GetString(key, "");
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : defaultValue;
        }
    }

    public void SetValue(long value, bool sync = true) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

    public void Add(long n) { SetValue(content + n); }
}

public class PrefString : Pref
{
    readonly string defaultValue;

    public PrefString(string key, Pref.MergeType mergeType, string defaultValue, bool cloud = true) : base(key, mergeType, cloud)
    {
        this.defaultValue = defaultValue;
    }

    public string content { get { return PlayerPrefs.GetString(key, defaultValue); } }

    public void SetValue(string value, bool sync = true) { PlayerPrefs.SetString(key, value); }
}

/// <summary>Cloud save. With no cloud here it initializes and never merges.</summary>
public static class SaveCentral
{
    public static event Action<bool> onMerge;
    public static bool initialized { get; private set; }

    public static void Initialize() { initialized = true; }
}

/// <summary>Remote config: nothing to reach, the game keeps its built-in values.</summary>
public static class ServerConfigs
{
    public static void Initialize() { }
}

/// <summary>The maker's player backend. With no server no id is ever assigned and checks end at once.</summary>
public static class Octahedron
{
    public static PrefString id = new PrefString("octahedron_id", Pref.MergeType.Local, "", false);
    public static PrefString gc_id = new PrefString("octahedron_gc_id", Pref.MergeType.Local, "", false);
    public static event Action<bool> actionEnd;

    public static void Initialize() { }

    public static void CheckUnlocks(Action done) { done?.Invoke(); }
}

/// <summary>Game services (Game Center / Play Games) sign-in.</summary>
public static class GCenter
{
    /// <summary>The signed-in player's id; empty until Initialize. A new run starts signed out.</summary>
    public static string id { get; internal set; } = string.Empty;

    /// <summary>Signs in this machine's user as a local player; there is no game service to reach.</summary>
    public static void Initialize() { id = "local:" + Environment.UserName; }

    public static void ShowLeaderboard()
    {
        Console.WriteLine(string.IsNullOrEmpty(id) ? "[leaderboard] show: nobody signed in" : "[leaderboard] show for player " + id);
    }
}

namespace Hedron
{
    /// <summary>Privacy consent; there is no consent dialog or service here.</summary>
    public static class Legal
    {
        public static void RefreshConsent() { }
    }

    public static class Tools
    {
        public static long NowSeconds() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    /// <summary>The ad network adapter handed to Publi; a plain object, nothing to connect to.</summary>
    public class Publi_IronSource
    {
        public static Publi_IronSource instance = new Publi_IronSource();
    }

    /// <summary>Ads. Interstitials stop once no-ads is owned; a rewarded ad opens, pays and closes.</summary>
    public static class Publi
    {
        public static PrefBool noadsPref = new PrefBool("noads", Pref.MergeType.Greater, false);
        public static bool ready { get; private set; }
        static Publi_IronSource adapter;

        public static void Initialize(Publi_IronSource adapter)
        {
            Publi.adapter = adapter;
            ready = true;
            Console.WriteLine("[ads] initialized");
        }

        public static bool ShowInterstitial()
        {
            if (noadsPref.content) return false;
            Console.WriteLine("[ads] interstitial");
            return true;
        }

        public static void ShowRewardedAd(Action reward, Action onOpen, Action onClose)
        {
            Console.WriteLine("[ads] rewarded ad");
            onOpen?.Invoke();
            reward?.Invoke();
            onClose?.Invoke();
        }
    }
}
