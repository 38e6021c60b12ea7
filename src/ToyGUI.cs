/*
 * An immediate-mode GUI for experimenting with the layered music of the current track. Start
 * begins a theme, then OnGUI draws four areas, r to r4: per-track toggles, saved sets, the
 * playback queue with a progress bar, and the volume. All state is read fresh on every call
 * through Track(), the TrackStatus for the current MusicTag on the MusicManager attached to this
 * object, and GetMat(), the MultiAudioTrack from AudioLibrary, so nothing is cached between
 * frames. Nothing is drawn while currentMusic is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToyGUI : MonoBehaviour
{

public Rect r, r2, r3, r4;
public GUIStyle style, btnStyle;

    // Start is called before the first frame update
    void Start()
    {
        // Starts a theme so that OnGUI has a current track to show.
        MusicManager.I().TransitionToThisMusic(MusicTag.lovelyClickTheme, .5f, 1, 0);
    }

    void OnGUI()
    {
        if (MusicManager.I().currentMusic == MusicTag.none){
            return;
        }

        GUILayout.Button("start");
        GUILayout.Space(30);
        // Inside each BeginArea, coordinates are local to that rectangle, which is why every
        // background box starts at (0,0).
        GUILayout.BeginArea(r);
        DrawTracks();
        GUILayout.EndArea();
        GUILayout.BeginArea(r2);
        DrawSets();
        GUILayout.EndArea();
        GUILayout.BeginArea(r3);
        DrawQueue();
        GUILayout.EndArea();
        GUILayout.BeginArea(r4);
        DrawDeets();
        GUILayout.EndArea();
    }

    private void DrawDeets(){
        GUI.Box(new Rect(0,0,r4.width,r4.height), "");

        GUILayout.Box(Track() == null? "": Track().volume.ToString());
    }

    private void DrawTracks(){
        if (Track() == null){
            return;
        }

        GUI.Box(new Rect(0,0,r.width,r.height), "");
        GUILayout.Label("tracks:", style);
        for (int i = 0; i < Track().audioSources.Length; i++) {
            GUILayout.BeginHorizontal();
            // The label is rich text: "track" becomes the track's name and "ccc" becomes yellow
            // when the track is toggled on, otherwise black, giving "<color=yellow>toggle
            // Drums</color>".
            if (GUILayout.Button(("<color=ccc>toggle track</color>").Replace("track",Track().srcMat.tracks[i].name).Replace("ccc",Track().toggled[i] ? "yellow":"black"),btnStyle,GUILayout.Width(250))){
                Track().DoToggle(i);
            }
            if (Track().audioSources[i] != null){
            GUILayout.Label(Track().audioSources[i].timeSamples.ToString(),GUILayout.Width(50));
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.Space(50);

        if (GUILayout.Button("random?")){
            CreateRandomSet();
        }
        // Collects the indices of all toggled-on tracks and stores them as a new set on srcMat.
        if (GUILayout.Button("push currently playing\ntracks into set",GUILayout.Height(50))){
            var l = new List<int>();
            for (int i = 0; i < Track().toggled.Length; i++) {
                if (Track().toggled[i]){
                    l.Add(i);
                }
            }

            Track().srcMat.NewSet(l.ToArray());
        }

        GUILayout.Button("copy all properties to json",GUILayout.Height(50));
        GUILayout.Button("import json properties from clipboard",GUILayout.Height(50));
    }

    /// <summary>
    /// trackStatuses is indexed by the MusicTag value cast to int, so its order has to follow the
    /// enum.
    /// </summary>
    private TrackStatus Track(){
        return MM().trackStatuses[(int)MM().currentMusic];
    }

    private MusicManager MM(){
        return GetComponent<MusicManager>();
    }
    private MultiAudioTrack GetMat(){
        var tag = MM().currentMusic;

        return AudioLibrary.Get().GetMultiTrack(tag);
    }

    private void DrawSets(){
        

        if (Track() == null){
            return;
        }
        GUI.Box(new Rect(0,0,r2.width,r2.height), "");
        GUILayout.Label("sets:", style);
        for (int i = 0; i < GetMat().sets.Length; i++) {
            GUILayout.BeginHorizontal();

            GetMat().sets[i].setName = GUILayout.TextField(GetMat().sets[i].setName);
            // The queue list is created on first use, and the set's index is added to its end.
            if (GUILayout.Button("play at next loop point")){
                if (Track().setQueue == null){
                Track().setQueue = new List<int>();
                }
                Track().setQueue.Add(i);

            }
            if (GUILayout.Button("play now")){
                Track().PlaySet(i);
            }

            if (GUILayout.Button("delete")){
                // Deleting during the loop shifts later sets, so queued indices are shifted to
                // match and entries for the deleted set are dropped.
                GetMat().DeleteSet(i);
                if (Track().setQueue != null){
                    // For example, deleting set 2 from queue [1,2,3] first removes the 2, giving
                    // [1,3], then shifts 3 down to 2, giving [1,2].
                    Track().setQueue.RemoveAll(q => q == i);
                    for (int j = 0; j < Track().setQueue.Count; j++) {
                        if (Track().setQueue[j] > i){
                            Track().setQueue[j]--;
                        }
                    }
                }

            }
            GUILayout.EndHorizontal();
        }
    }

    public void DrawQueue(){
        GUI.Box(new Rect(0,0,r3.width,r3.height), "");
        string s = "";
        GUILayout.Box(("playing now:\nooo").Replace("ooo",s));

        GUI.Box(new Rect(0, 50, r3.width, 30), MM().Progress().ToString());
        // The second box is a bar drawn over the first, scaled by Progress; for example, 0.25
        // fills a quarter of the width.
        GUI.Box(new Rect(0, 50, r3.width * MM().Progress(), 30), "");

        GUILayout.Space(50);
        GUILayout.Label("queue:",style);
        GUILayout.Space(20);
        // With no queue yet, only the header is shown.
        if (Track().setQueue == null){
            return;
        }
        for (int i = 0; i < Track().setQueue.Count; i++) {
            GUILayout.Box(GetMat().sets[Track().setQueue[i]].setName);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so 3 to 5 tracks are picked, capped at the
    /// number of tracks. The deck holds each track index once, so the first length entries after
    /// RandomizeBuiltinArray repeat no track. The set is played straight away and is not stored
    /// among the saved sets.
    /// </summary>
    public void CreateRandomSet(){

        int length = Random.Range(3,6);
        if (length > Track().audioSources.Length){
            length = Track().audioSources.Length;
        }
        var deck = new int[Track().audioSources.Length];
        for (int i = 0; i < deck.Length; i++) {
            deck[i] = i;
        }
        HelperMonkey.RandomizeBuiltinArray(deck);

        var arr = new int[length];
        for (int i = 0; i < arr.Length; i++) {
            arr[i] = deck[i];
        }

        var set = new TrackSet();
        set.setName = "random";
        set.tracks = arr;

        Track().PlaySet(set);
    }


}
