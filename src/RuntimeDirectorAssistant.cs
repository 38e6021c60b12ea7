/*
 * Plays one or two timelines in sequence, optionally binding the player's Animator into each one
 * and pinning the player to a hook transform. Go rebinds the flagged directors and starts the
 * first. When there are exactly two, it chains the second onto the first's stopped event. From
 * then on, Update re-pins the player every frame.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class RuntimeDirectorAssistant : MonoBehaviour
{
    public PlayableDirector[] directors;
    public bool[] usePlayer;



    [System.NonSerialized]
    bool going;

    public Transform playerHook;


    private void Update() {
        if (going) {
            if (playerHook != null) {
                PositionPlayer();
            }
        }
    }

    void PositionPlayer() {
        if (playerHook != null) {
            Player.instance.transform.position = playerHook.position;
            Player.instance.transform.rotation = playerHook.rotation;
        }
    }

    private void OnGUI() {
    }

    public void Go() {
        going = true;

        for (int i = 0; i < directors.Length; i++) {
            if (HelperMonkey.SafeFetch(i, usePlayer)) {
                OverridePlayer(directors[i]);
            }
        }

        directors[0].Play();
        if (directors.Length == 2) {
            directors[0].stopped += RuntimeDirectorAssistant_stopped;
        }

    }

    private void RuntimeDirectorAssistant_stopped(PlayableDirector obj) {
        directors[1].Play();
    }

    private void OverridePlayer(PlayableDirector director) {
        TrackAsset t = null;

        // The loop has no break, so if several output tracks are named Player, the last one is
        // bound.
        foreach (TrackAsset asset in (director.playableAsset as TimelineAsset).GetOutputTracks()) {
            if (asset.name == "Player") {
                t = asset;
            }
        }

        director.SetGenericBinding(t, Player.instance.GetComponentInChildren<Animator>());

        PositionPlayer();

        // Player animation and navigation are switched off so they do not fight the timeline for
        // the player's transform.
        Player.instance.PA().enabled = false;
        Player.instance.navMeshAgent.enabled = false;
    }
}
