/*
 * Loops an AudioSource from a chosen sample instead of from the start. Each frame, when playback
 * passes the clip length minus samplesChoppedOffEnd or stops, it jumps to loopPoint and plays
 * again. In testing mode that loop is off; it feeds a UI_LinearMeter instead, and OnGUI offers
 * buttons to audition the loop seam and to turn loopPointInSeconds into loopPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioLoopHelper : MonoBehaviour {

    public int loopPoint;
    AudioSource src;
    public int samplesChoppedOffEnd;

    public bool testing;
    public int testingTimeEitherSide = 1000;
    string state = "";

	// Update is called once per frame
	void Update () {
        if (src == null) src = GetComponent<AudioSource>();
        if (testing)
        {
            if (Mtr() != null) Mtr().SetValues(src.timeSamples, src.clip.samples);
            return;
        }
        // Example: with 441000 samples and 1000 chopped off, playback jumps back at sample 440000.
        // The !isPlaying check restarts a stopped source too.
        if (src.timeSamples >= src.clip.samples - samplesChoppedOffEnd || !src.isPlaying)
        {
            src.timeSamples = loopPoint;
            src.Play();
        }
	}

    UI_LinearMeter mtr;
    UI_LinearMeter Mtr()
    {
        if (mtr == null) mtr = FindObjectOfType<UI_LinearMeter>();
        return mtr;
    }

    private void OnGUI()
    {
        if (!testing) return;
        if (GUILayout.Button("test"))
        {			
            StartCoroutine(Test());
        }

        GUILayout.Box(src.clip.samples.ToString());
        if (src.isPlaying)
        {
            GUILayout.Box(src.time.ToString());
            GUILayout.Box(src.timeSamples.ToString());           
        }

        GUILayout.Box(state);
        if (!src.isPlaying)
        {
            if (GUILayout.Button("ConvertTimeToSamples"))
            {
                ConvertTimeToSamples();
            }
        }
    }

    IEnumerator Test()
    {
        // Starts testingTimeEitherSide samples before the end point, plays up to it, then jumps to
        // loopPoint and plays the same number of samples after it before stopping.
        src.timeSamples = (src.clip.samples - testingTimeEitherSide) - samplesChoppedOffEnd;
        src.Play();
        while(src.isPlaying && src.timeSamples < src.clip.samples - samplesChoppedOffEnd)
        {
            state = "playing End";
            yield return null;
        }
        src.timeSamples = loopPoint;
        src.Play();
        while (src.timeSamples < (loopPoint + testingTimeEitherSide))
        {
            state = "playing loop";
            yield return null;
        }
        src.Stop();
    }

    public float loopPointInSeconds;
    void ConvertTimeToSamples()
    {
        src.timeSamples = 0;
        // Every sample index is tried by setting timeSamples and reading time back; the last index
        // within 0.01 seconds of the target is kept. The button appears only while the source is
        // stopped.
        for (int i = 0; i < src.clip.samples; i++)
        {
            src.timeSamples = i;
            if (Mathf.Abs(src.time - loopPointInSeconds) < 0.01f)
            {
                loopPoint = i;
            }
        }
    }
}
