// Stand-in for small Android plugins: PlayerPrefsX (int and string arrays kept in PlayerPrefs), AIDManager
// (the advertising id service: here the user limits ad tracking, so no id is given), AndroidDeviceInfo (time
// zone and language from this machine), AndroidOpenUDID (a device id made once and kept in PlayerPrefs) and
// ApplicationChrome (the Android navigation bar: nothing is shown here).
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>Keeps the numbers as one string, comma separated.</summary>
    public static bool SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(intArray ?? new int[0], i => i.ToString(CultureInfo.InvariantCulture))));
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key, "");
        if (s.Length == 0) return new int[0];
        return Array.ConvertAll(s.Split(','), p => { int v; int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; });
    }

    /// <summary>Keeps the strings as one string, each as its length, a colon and itself.</summary>
    public static bool SetStringArray(string key, string[] stringArray)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string s in stringArray ?? new string[0])
            sb.Append((s ?? "").Length).Append(':').Append(s);
        PlayerPrefs.SetString(key, sb.ToString());
        return true;
    }
}

public static class AIDManager
{
    public static bool Ready { get; private set; }
    public static string AID { get; private set; }
    public static bool EnableLimit { get; private set; }

    public static void Start()
    {
        AID = "";
        EnableLimit = true;
        Ready = true;
    }
}

public static class AndroidDeviceInfo
{
    public static int GetTimeZoneSecondsOffset()
    {
        return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
    }

    /// <summary>The language of this machine as the game numbers them: 1 Japanese, 2 English (also for any other
    /// language), 3 Korean, 4 simplified and 5 traditional Chinese.</summary>
    public static int GetPreferredLanguageID()
    {
        CultureInfo c = CultureInfo.CurrentUICulture;
        switch (c.TwoLetterISOLanguageName)
        {
            case "ja": return 1;
            case "ko": return 3;
            case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") || c.Name.EndsWith("MO") ? 5 : 4;
        }
        return 2;
    }
}

public static class AndroidOpenUDID
{
    const string Key = "AndroidOpenUDID";

    public static string GetOpenUDID()
    {
        string id = PlayerPrefs.GetString(Key, "");
        if (id.Length == 0)
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(Key, id);
            PlayerPrefs.Save();
        }
        return id;
    }
}

public static class ApplicationChrome
{
    public enum States { Visible }

    public static States navigationBarState = States.Visible;
}
