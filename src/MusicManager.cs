/*
 * Plays layered music through TrackStatus objects kept in a slot per MusicTag.
 * TransitionToThisMusic records the target and fade timings, and one pending coroutine waits for
 * running fades to finish, fades out the current track, switches currentMusic and fades in the new
 * one. Update watches each track for loop points, where WhatShouldWeDo keeps the track, replays a
 * random set or moves to new ambience music for the scene. It also resyncs tracks every two
 * unscaled seconds. A lost-battle routine bends the mixer's musicPitch down while scheduling a
 * volume transition, and any music switch cancels that bend.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class MusicManager : MonoBehaviour
{
    private static MusicManager instance;
    float lastSync;
    public bool justAudioToy = false;
    public TrackStatus[] trackStatuses;


    public enum MusicEasing { easeIn, lost}

    public static MusicManager I()
    {
        // An existing manager in the scene is reused, and otherwise a new one is created that
        // persists across scene loads.
        if (!instance)
            instance = FindObjectOfType<MusicManager>();
        if (!instance)
        {
            instance = new GameObject().AddComponent<MusicManager>();
            instance.gameObject.name = "MusicManager";



            DontDestroyOnLoad(instance.gameObject);
        }

        return instance;
    }

    public void LostBattlePitchAndMusic(float fadeOutAfterSecs, bool xpIsEarned)
    {
        StartCoroutine(LostBattlePitchAndMusicRoutine(fadeOutAfterSecs, xpIsEarned));
    }
    IEnumerator LostBattlePitchAndMusicRoutine(float fadeOutAfterSecs, bool xpIsEarned)
    {
        var volFade = SpeedFadeOutVolumeRoutine(fadeOutAfterSecs, xpIsEarned);
        StartCoroutine(volFade);

        // This clears any earlier cancel request, so only a switch made after this point stops the
        // bend.
        cancelPitchFade = false;


        float f = 1;
        // f falls by 0.05 per real second (fadeSpeed 0.5 times 0.1), so going from 1 down to 0.5
        // takes about ten seconds, unaffected by timeScale.
        while (f > fadeSpeed)
        {
            f -= Time.unscaledDeltaTime * fadeSpeed * .1f;

            yield return null;

            Mixer().SetFloat("musicPitch", f);

            // TransitionToNextMusic sets this flag. In that case the pitch is restored and the
            // scheduled volume transition is stopped if it has not yet fired.
            if (cancelPitchFade)
            {
                Mixer().SetFloat("musicPitch", 1f);
                cancelPitchFade = false;
                if (volFade != null)
                {
                    StopCoroutine(volFade);
                }
                yield break;

            }


        }
    }

    IEnumerator SpeedFadeOutVolumeRoutine(float fadeOutAfterSecs, bool didEarn)
    {
        yield return new WaitForSeconds(fadeOutAfterSecs);


        // With xpIsEarned the battle results music plays. Otherwise MusicTag.none fades the
        // current music out with nothing after it. The fade-in of 0 is raised to 0.01 by
        // TransitionToThisMusic.
        TransitionToThisMusic(didEarn ? AudioLibrary.Get().battleResults : MusicTag.none, 2f, 0f, .5f);
    }

    private AudioMixer Mixer()
    {
        return AudioManager.I().audioMixer;
    }

    public void ManualEnd()
    {
        // This stops every fade and transition coroutine before the sources and the manager are
        // destroyed, and I() will then create a fresh manager.
        StopAllCoroutines();



        for (int i = 0; i < trackStatuses.Length; i++)
        {
            if (trackStatuses[i] != null)
                if (trackStatuses[i].audioSources != null)
                {
                    for (int j = 0; j < trackStatuses[i].audioSources.Length; j++)
                    {
                        if (trackStatuses[i].audioSources[j] != null)
                            Destroy(trackStatuses[i].audioSources[j].gameObject);
                    }
                }
        }
        Destroy(gameObject);
    }

    GameObject GetPrefab()
    {
        return AudioLibrary.Get().source2D;
    }


    private void Update()
    {
        if (trackStatuses == null) return;

        CheckTracks();
        // The resync runs every two seconds of unscaled time, so it continues while the game is
        // paused.
        if(Time.unscaledTime > lastSync + 2f)
        {
            for (int i = 0; i < trackStatuses.Length; i++)
            {
                if (trackStatuses[i] != null)
                    trackStatuses[i].SyncTracks();

            }
            lastSync = Time.unscaledTime;
        }
    }

 

    void CheckTracks()
    {
        for (int i = 0; i < trackStatuses.Length; i++)
        {
            if (trackStatuses[i] != null)
            {


                if (trackStatuses[i].QueryLoopNow(2) == false)
                {
                    // No new loop yet


                }
                else
                {
                    // New loop
                    int whatToDo = WhatShouldWeDo(i);

                    // A result of -2 leaves the track alone, -1 replays a random set of the same
                    // track, and any other value is a MusicTag to move to.
                    if (whatToDo == -2)
                    {
                        // Do nothing
                    }
                    else if (whatToDo == -1)
                    {
                        
                        trackStatuses[i].PlayRandomSet();
                    }
                    else // New track
                    {
                        // Ambience changes use a 2-second fade-out, a 3-second delay and a
                        // 3-second fade-in.
                        TransitionToThisMusic((MusicTag)whatToDo, 2f, 3f, 3f);




                    }


                }
            }
        }

    }

    int WhatShouldWeDo(int i)
    {
        // In audio-toy mode the loop point never changes anything.
        if (justAudioToy) return -2;

        // Until a track has run for durationOfTrack, it only reshuffles its sets.
        if (trackStatuses[i].TimeRunning() < AudioLibrary.Get().durationOfTrack)
        {
            return -1;
        }

        SceneTag scene = GameManager.I().WhatSceneAreWeIn();
        if (scene == SceneTag.notApplicable)
            return -1;

        var ambience = AudioLibrary.Get().GetAmbienceFor(scene);

        MusicTag tag = ambience.RandomMusicBecauseItsTime();

        // Picking the music already playing, or none, keeps the current track.
        if (tag == currentMusic || tag == MusicTag.none)
        {
            return -1;
        }

        return (int)tag;

    }


 

    public void BeginFadeout(int index)
    {
        float f = currentFadeOut;
        var oldTrack = trackStatuses[index];
        if (oldTrack == null) return;

        StartCoroutine(FadeRoutine(oldTrack, false, f, index));
    }
    public void BeginFadein(int index)
    {
        // Slot 0 never fades in.
        if(index == 0)
        {
            return;
        }
        float f = currentFadeIn;
        float delay = currentDelay;
        var newTrack = trackStatuses[index];

       

        if (newTrack == null) return;

        StartCoroutine(FadeRoutine(newTrack, true, f, index, delay));

    }

    public const float fadeSpeed = .5f;

    public IEnumerator FadeRoutine(TrackStatus track, bool direction, float fadeDuration, int index, float delay = 0f)
    {
        // These flags let TransitionToNextMusic wait until a fade is done.
        if (direction) fadingIn = true;
        else fadingOut = true;


        // A fade-in first resumes the track using the 2D source prefab.
        if(direction) track.Resume(GetPrefab());

        track.volume = direction ? 0 : 1;

        if (delay != 0)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        float startTime = Time.unscaledTime;
        float timeAsFactor = 0;

        // Example: with fadeDuration 3, a fade-in reaches volume 0.5 after 1.5 real seconds. Lerp
        // clamps values above 1, so the last step lands exactly on the target.
        while(timeAsFactor < 1f)
        {
            float timeRunning = Time.unscaledTime - startTime;

            timeAsFactor = timeRunning / fadeDuration;

            track.volume = Mathf.Lerp(direction ? 0 : 1, direction ? 1 : 0, timeAsFactor);
            track.ApplyMasterVolume();
            yield return null;
        }

        // Only a finished fade-out suspends the track.
        if (direction == false) track.Suspend();

        // Both flags are cleared whichever way this fade ran.
        fadingIn = false;
        fadingOut = false;
    }

    private void OnGUI()
    {
    }

    public float Progress()
    {
        if (currentMusic == MusicTag.none) return 0;

        // This is the fraction of the first clip played so far. For example, 44100 samples out of
        // 441000 gives 0.1.
        return trackStatuses[(int)currentMusic].masterSamples * 1f / (trackStatuses[(int)currentMusic].srcMat.clips[0].samples * 1f);
    }

    public float NoFadeInIfMusicProgressIsZero(MusicTag tag, float srcFadein)
    {
        // A track that is missing or has played fewer than 10 samples gets an almost instant
        // fade-in.
        if (trackStatuses == null || trackStatuses.Length == 0) return .01f;
        if (trackStatuses[(int)tag] == null)
            return .01f;
        if (trackStatuses[(int)tag].masterSamples < 10)
            return .01f;
        return srcFadein;
    }

    public MusicTag currentMusic, nextMusic;
    bool cancelPitchFade;

    bool fadingIn, fadingOut;
    bool transitionPending;
    float currentFadeOut, currentFadeIn, currentDelay;
    public float currentBPM;

    public void TransitionToThisMusic(MusicTag tag, float fadeOut = .5f, float fadeIn = 1f, float delay = 0f)
    {
        // The comparison is with currentMusic and not nextMusic, so asking for the playing track
        // during a transition is ignored.
        if (currentMusic == tag) return;

        

        currentFadeOut = fadeOut;
        // The clamp keeps FadeRoutine from dividing by zero.
        currentFadeIn = Mathf.Clamp(fadeIn, 0.01f, 100f);
        currentDelay = delay;

        nextMusic = tag;

        var track = GetTrack(tag);

        currentBPM = tag == MusicTag.none ? 0 : GetTrack(tag).bpmIfKnown;
        // BPM defaults to 120 when the track has none set, and also for MusicTag.none.
        if (currentBPM == 0) currentBPM = 120;

        // If a transition is already pending, no new one starts here. The pending one reads
        // nextMusic, so the latest request wins.
        if(transitionPending == false)
        {
            transitionPending = true;
            StartCoroutine(TransitionToNextMusic());
        }
    }

   

    public TrackStatus GetTrack(MusicTag tag)
    {
        if (tag == MusicTag.none) return null;

        if(trackStatuses == null || trackStatuses.Length == 0)
        {
            // The array is created on first use with one slot per MusicTag name.
            trackStatuses = new TrackStatus[Enum.GetNames(typeof(MusicTag)).Length];
        }

        // A slot is rebuilt when it is empty or its srcMat is gone.
        if (trackStatuses[(int)tag] == null || trackStatuses[(int)tag].srcMat == null)
        {
            trackStatuses[(int)tag] = new TrackStatus(AudioLibrary.Get().GetMultiTrack(tag), GetPrefab());
        }

        return trackStatuses[(int)tag];
    }

    IEnumerator TransitionToNextMusic()
    {
        while(fadingIn || fadingOut)
        {
            yield return null;
        }

        // When nothing is playing, the fade-out step is skipped.
        if(currentMusic != MusicTag.none)
        {
            BeginFadeout((int)currentMusic);

            while (fadingOut)
            {
                yield return null;
            }
        }

        currentMusic = nextMusic;
        // This cancels any lost-battle pitch bend that is still running.
        cancelPitchFade = true;
        Mixer().SetFloat("musicPitch", 1f);
        // The flag is cleared before the fade-in starts, so a new request can start another
        // transition, which waits on fadingIn.
        transitionPending = false;
        BeginFadein((int)nextMusic);
    }
}
