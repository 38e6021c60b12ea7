/*
 * Gives access to a single AchievementManager that persists across scene loads, plus a debug GUI
 * box; Init does nothing. I() first looks for a component already in the scene. Only when none
 * exists does it build a new GameObject named after the type, run Init and call
 * SingletonBehaviour.
 */
using System;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager I()
    {
        if (!AchievementManager.instance)
        {
            AchievementManager.instance = UnityEngine.Object.FindObjectOfType<AchievementManager>();
        }
        if (!AchievementManager.instance)
        {
            AchievementManager.instance = new GameObject().AddComponent<AchievementManager>();
            AchievementManager.instance.gameObject.name = AchievementManager.instance.GetType().ToString();
            AchievementManager.instance.Init();
            AchievementManager.instance.SingletonBehaviour();
        }
        return AchievementManager.instance;
    }

    /// <summary>
    /// Keeps this object alive across scene loads, then destroys it again if the scene now holds
    /// more than one AchievementManager.
    /// </summary>
    private void SingletonBehaviour()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        if (UnityEngine.Object.FindObjectsOfType<AchievementManager>().Length != 1)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public static void Static_DebugGUI()
    {
        GUILayout.Box("Steam not available on this platform...", Array.Empty<GUILayoutOption>());
    }

    public void Init()
    {
    }

    public static AchievementManager instance;

    public static bool disableAchievements;
}
