/*
 * Keeps player state in static fields that last across scene loads and reloads it from PlayerPrefs
 * each time this component wakes. Awake seeds the car map once, with only Mustang unlocked.
 * InitVars then overlays the saved credits, sound, car unlocks and desert flag. The Save methods
 * update the static value and the stored pref together.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameVars : MonoBehaviour
{
    public static int Credits; //The amount of credits the user has
    public static int SelectedCarNum; //The car you have selected
    public static Dictionary<string, bool> UnlockedCars; //Track which cars you've unlocked
    public static Game.LevelType LevelType = Game.LevelType.Normal;
    public static bool SoundOn = true;
    public static string CarUnlockedKey = "CarUnlockedKey";
    public static string CreditsKey = "CreditsKey";
    public static string DesertUnlockedKey = "DesertUnlockedKey";
    public static bool DesertUnlocked;
    public static int UnlockDesertCredits = 20000;

    // Use this for initialization
    private void Awake()
    {
        // Statics outlive scenes, so the map is built only on the first Awake.
        if (UnlockedCars == null)
        {
            UnlockedCars = new Dictionary<string, bool>();
            UnlockedCars.Add("Mustang", true);
            UnlockedCars.Add("SLS", false);
            UnlockedCars.Add("Ferrari", false);
        }

        InitVars();
        Dump();
    }

    public static void Dump()
    {
        Debug.Log("SelectedCarNum : " + SelectedCarNum);
        foreach (var key in UnlockedCars.Keys) Debug.Log(string.Format("{0} : {1}", key, UnlockedCars[key]));
        Debug.Log("Credits : " + Credits);
        Debug.Log("DesertUnlocked : " + DesertUnlocked);
    }

    public static void SaveCredits()
    {
        PlayerPrefs.SetInt(CreditsKey, Credits);
    }

    public static void SaveUnlockedCar(string name)
    {
        UnlockedCars[name] = true;
        // The pref key joins CarUnlockedKey and the car name, e.g. "CarUnlockedKey_SLS".
        PlayerPrefsX.SetBool(string.Format("{0}_{1}", CarUnlockedKey, name), true);
    }

    public static void SaveUnlockedDesert()
    {
        DesertUnlocked = true;
        PlayerPrefsX.SetBool(DesertUnlockedKey, true);
    }

    private static void InitVars()
    {
        // Returns 0 when nothing has been saved yet.
        Credits = PlayerPrefs.GetInt(CreditsKey);
        SoundOn = PlayerPrefsX.GetBool("SoundOn", true);
        // Keys are copied to an array first, because assigning through the indexer while
        // enumerating Keys would invalidate the enumerator.
        var keys = new string[UnlockedCars.Count];
        UnlockedCars.Keys.CopyTo(keys, 0);
        foreach (var key in keys)
            if (PlayerPrefsX.GetBool(string.Format("{0}_{1}", CarUnlockedKey, key), false))
                UnlockedCars[key] = true;
        DesertUnlocked = PlayerPrefsX.GetBool(DesertUnlockedKey, false);
    }
}
