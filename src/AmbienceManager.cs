/*
 * Keeps one ambience AudioSource playing and crossfades to new clips. RefreshTimeOfDay and
 * PlayAppropriateAmbience pick a clip from AudioLibrary for the current scene, day tag and night
 * flag. PlayAmbience skips a clip that is already playing and otherwise starts
 * PlayAmbienceRoutine. Routines run one at a time using ambienceRoutineRunning: each fades the old
 * track out over one second, destroys it, creates a new 2D source under the manager and fades it
 * in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.Audio;

public class AmbienceManager : MonoBehaviour
{
    public static AmbienceManager instance;
    /// <summary>
    /// Returns the existing manager, finds one in the scene, or creates a persistent one if none
    /// exists.
    /// </summary>
    public static AmbienceManager I()
    {
        if (!instance)
        {
            instance = FindObjectOfType<AmbienceManager>();
        }
        if (!instance)
        {
            instance = new GameObject().AddComponent<AmbienceManager>();
            instance.name = "AmbienceManager";
            instance.SingletonBehaviour();
        }
        return instance;
    }
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);
        if (FindObjectsOfType<AmbienceManager>().Length != 1) Destroy(this.gameObject);
    }

    public AudioSource currentAmbienceTrack;

    public void PlayAmbience(AudioProperties amb)
    {
        // Only the clip is compared, so asking for the same clip at another volume changes
        // nothing.
        if (currentAmbienceTrack != null && currentAmbienceTrack.clip != null && amb.clip == currentAmbienceTrack.clip) return;
        StartCoroutine(PlayAmbienceRoutine(amb));
    }

    public int timeOfDayInt;

    public void RefreshTimeOfDay(int timeInt)
    {
        if (timeOfDayInt == timeInt) return;
        timeOfDayInt = timeInt;        
        var isNight = false;
        // Only time-of-day value 2 counts as night; a repeated value returns early so the ambience
        // is not restarted.
        if (timeOfDayInt == 2) isNight = true;
        PlayAppropriateAmbience(isNight);
    }

    public void PlayAppropriateAmbience(bool isNight)
    {
        var lib = AudioLibrary.Get().GetAmbienceFor(GameManager.I().WhatSceneAreWeIn());
        PlayAmbience(lib.GetAmbienceNow(GameManager.I().todayTag, isNight));
    }

    bool ambienceRoutineRunning = false;
    IEnumerator PlayAmbienceRoutine(AudioProperties amb)
    {
        // A routine started while another is fading waits here until that one finishes; the first
        // waiter to resume sets the flag, and the rest keep waiting.
        while (ambienceRoutineRunning)
        {
            yield return null;
        }
        ambienceRoutineRunning = true;
        if (currentAmbienceTrack != null)
        {
            ITween<float> fade = currentAmbienceTrack.ZKvolumeTo(0f, 1f);
            // Time-scale independent, so the fade still runs when game time is paused.
            fade.setIsTimeScaleIndependent();
            fade.start();
            while (fade.isRunning())
            {
                yield return null;
            }
            Destroy(currentAmbienceTrack.gameObject);
            yield return null;
        }

        currentAmbienceTrack = AudioManager.I().Play2D(amb, 1f, 1f);        
        currentAmbienceTrack.name = "ambience";
        currentAmbienceTrack.transform.parent = transform;
        currentAmbienceTrack.panStereo = 0.0f;        
        // The new track starts silent and rises to the clip's own volume over one second.
        currentAmbienceTrack.volume = 0f;
        ITween<float> fadein = currentAmbienceTrack.ZKvolumeTo(amb.volume, 1f);
        fadein.setIsTimeScaleIndependent();
        fadein.start();
        while (fadein.isRunning())
        {
            yield return null;
        }
        ambienceRoutineRunning = false;
    }
}
