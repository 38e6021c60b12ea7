/*
 * Holds layered music data: the source clips, the AudioTrack built from each clip, a mixer group,
 * an interior flag, an optional tempo, and named sets of track indices. PushClips rebuilds the
 * tracks from the clips. NewSet and DeleteSet grow and shrink the sets array.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu (fileName = "multiAudioTrack", menuName = "OC/MultiAudioTrack")]
public class MultiAudioTrack : ScriptableObject
{
    public AudioClip[] clips;
    public AudioTrack[] tracks;
    public AudioMixerGroup grp;
    public bool interior;
    public TrackSet[] sets;
    
    public float bpm_ifKnown;

    public void PushClips ()
    {
        tracks = new AudioTrack [clips.Length];
        for (int i = 0; i < clips.Length; i++)
        {
            // Every track is given the first clip's sample count, so all layers share one length.
            // Empty clips with an empty array make no tracks.
            tracks [i] = new AudioTrack (clips[i], clips[0].samples);
        }
    }
    public void NewSet (int[] tracks)
    {
        TrackSet s = new TrackSet();
        s.tracks = tracks;
        s.setName = "unNamed";
        // New sets take the placeholder name "unNamed" and are appended to the end.
        sets = sets.NewPushToArray<TrackSet> ( s);
    }
    public void DeleteSet (int set)
    {
        sets = HelperMonkey.RemoveFromArray<TrackSet>(sets, set);
    }
}
