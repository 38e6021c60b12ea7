/*
 * Plays a legacy Animation clip from a start point given as a fraction of its length, and restarts
 * it whenever the computed speed changes. Objects whose name contains "boombox" sync to music: the
 * speed becomes clip length times playbackSpeed times currentBPM over 120, so a 2 s clip at 120
 * BPM plays at speed 2.
 */
using UnityEngine;

public class LegacyAnimationHelper : MonoBehaviour
{
    public new Animation animation;

    public float offset;
    public float playbackSpeed = 1;

    public bool syncToMusic;

    private float lastKnownSpeed = 1;

    public string clipName;

    void Start()
    {
        if(gameObject.name.ToLower().Contains("boombox"))
        {
            syncToMusic = true;
        }
        Play();
    }

    void Play()
    {
        animation[clipName].speed = PlaybackSpeed();

        animation[clipName].time = offset * animation[clipName].length;

        lastKnownSpeed = PlaybackSpeed();

        animation.Play();
    }

    float PlaybackSpeed()
    {
        if (syncToMusic)
        {
            return animation[clipName].length * playbackSpeed * (MusicManager.I().currentBPM / 120);
        }
        return playbackSpeed;
    }
    void Update()
    {
        if(PlaybackSpeed() == lastKnownSpeed)
        {
            return;
        }
        Play();
    }
}
