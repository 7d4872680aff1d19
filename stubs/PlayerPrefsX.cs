// Stand-in for the PlayerPrefsX helper script: booleans kept as PlayerPrefs ints.
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value) { PlayerPrefs.SetInt(name, value ? 1 : 0); }
    public static bool GetBool(string name, bool defaultValue) { return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue; }
}
