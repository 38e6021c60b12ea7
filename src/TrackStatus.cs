/*
 * Manages layered looping music with one AudioSource per track of a MultiAudioTrack. Track 0 is
 * the master clock and always plays, muted when not toggled. The other tracks are switched on and
 * off and kept sample-aligned to it. A set is a list of track indices turned on together.
 * QueryLoopNow, polled by a caller, counts wraparounds of the master. Suspend destroys the sources
 * while keeping the toggles and masterSamples, so Resume can rebuild them at the same point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrackStatus
{
    /// <summary>
    /// The last sample position seen on track 0. QueryLoopNow updates it and Resume restores
    /// playback from it.
    /// </summary>
    public int masterSamples;
    public int loops = 0;
    public float volume;
    public bool currentlyPlaying = false;
    public AudioSource[] audioSources;
    public bool[] toggled;
    public MultiAudioTrack srcMat;
    float timeBegan = 0;
    public bool brandNew = true;
    public float bpmIfKnown;

    public List<int> setQueue;

    public TrackStatus(MultiAudioTrack sr, GameObject pref)
    {
        // With a null track nothing is created or played.
        if (sr == null) return;
        bpmIfKnown = sr.bpm_ifKnown;
        srcMat = sr;
        Begin(sr, pref);
        PlaySet(0);
    }

    public void SyncTracks()
    {
        if (!currentlyPlaying) return;

        for (int i = 0; i < toggled.Length; i++)
        {
            if (toggled[i])
            {
                Sync(i);
            }
        }
    }

    public void Suspend()
    {
        currentlyPlaying = false;
        for (int i = 0; i < toggled.Length; i++)
        {
            if (audioSources[i] != null)
            {
                GameObject.Destroy(audioSources[i].gameObject);
            }
        }
    }

    public void Resume(GameObject pref)
    {
        timeBegan = Time.unscaledTime;
        currentlyPlaying = true;
        for (int i = 0; i < toggled.Length; i++)
        {
            CreateAudioSource(pref, i);
            Toggled(i);
            if (i == 0)
            {
                // Only the master is restored. Toggled tracks were synced by Toggled before track
                // 0 was repositioned.
                audioSources[i].timeSamples = masterSamples;
            }
        }
    }

    public float TimeRunning()
    {
        return (Time.unscaledTime - timeBegan);
    }

    public void CreateAudioSource(GameObject pref, int index)
    {
        if (audioSources == null || audioSources.Length == 0) return;
        // Skips slots that already hold a source, so Resume only recreates sources that Suspend
        // destroyed.
        if (audioSources[index] != null) return;

        audioSources[index] = GameObject.Instantiate(pref).GetComponent<AudioSource>();
        audioSources[index].clip = srcMat.clips[index];
        audioSources[index].loop = true;
        audioSources[index].outputAudioMixerGroup = MusicManager.I().justAudioToy ? null : srcMat.grp;
        // Starts silent. Toggled sets the real volume.
        audioSources[index].volume = 0;
        audioSources[index].panStereo = (srcMat.interior ? 0.85f : 0);
        // Kept across scene loads.
        GameObject.DontDestroyOnLoad(audioSources[index].gameObject);
        if (index == 0)
        {
            audioSources[index].Play();
        }
    }

    public void Begin(MultiAudioTrack mat, GameObject pref)
    {
        if (currentlyPlaying) return;

        srcMat = mat;
        // currentlyPlaying stays false here, so the SyncTracks call at the end returns
        // immediately.
        currentlyPlaying = false;
        volume = 0;
        audioSources = new AudioSource[mat.tracks.Length];
        toggled = new bool[mat.tracks.Length];
        for (int i = 0; i < audioSources.Length; i++)
        {
            CreateAudioSource(pref, i);

            toggled[i] = false;
            Toggled(i);
        }
        SyncTracks();
    }

    public void Sync(int index)
    {
        if (index == 0) return;
        // Tracks longer than the master span several master loops. loops modulo the track's loop
        // count picks which master-length segment it should be in. Example: track loops 4, master
        // 10000 samples and loops 6 give group 2 and a target of 20000 plus the master position.
        int group = loops % srcMat.tracks[index].loops;
        int extraFromGroup = srcMat.tracks[0].samples * group;
        int target = extraFromGroup + audioSources[0].timeSamples;
        audioSources[index].timeSamples = target;
    }

    public void Toggled(int index)
    {
        if (toggled[index])
        {
            audioSources[index].Play();
            Sync(index);
            audioSources[index].volume = volume;
        }
        else
        {
            // Track 0 keeps playing silently when switched off so it remains the clock.
            if (index == 0)
                audioSources[index].Play();
            else
                audioSources[index].Stop();
            audioSources[index].volume = 0;
        }
    }

    public void DoToggle(int index)
    {
        toggled[index] = !toggled[index];
        Toggled(index);
    }

    public bool QueryLoopNow(int loopAmt)
    {
        if (!currentlyPlaying) return false;
        if (audioSources[0] == null) return false;

        bool loop = false;
        int aSSampleNow = audioSources[0].timeSamples;
        // The sample position moving backwards means the master wrapped. With loopAmt 4, this
        // returns true on the 4th, 8th and later wraps. Detection needs at least one call per
        // loop.
        if (aSSampleNow < masterSamples)
        {
            loops++;
            if (loops % loopAmt == 0)
            {
                loop = true;
            }
        }
        
        masterSamples = aSSampleNow;
        return loop;
    }

    public void ApplyMasterVolume()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i] == null) continue;
            if (toggled[i])
            {
                audioSources[i].volume = volume;
            }
        }
    }
    public void PlayRandomSet()
    {
        // The integer Range excludes its maximum, so any valid set index can be picked.
        PlaySet(UnityEngine.Random.Range(0, srcMat.sets.Length));
    }
    public void PlaySet(int index)
    {
        TrackSet set = this.srcMat.sets[index];
        PlaySet(set);
    }

    public void PlaySet(TrackSet set)
    {
        for (int i = 0; i < toggled.Length; i++)
        {
            bool toToggle = false;
            for (int j = 0; j < set.tracks.Length; j++)
            {
                // Tracks not listed in the set are switched off.
                if (set.tracks[j] == i)
                {
                    toToggle = true;
                    break;
                }
            }

            // Only tracks whose state changes are toggled, so tracks already playing aren't
            // restarted.
            if (toggled[i] != toToggle)
            {
                toggled[i] = toToggle;
                Toggled(i);
            }
        }

        // Realigns every toggled track with the master after the change.
        SyncTracks();
    }
}
