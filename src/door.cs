/*
 * Opens and closes a door by rotating or sliding it, driven from Update. The door counts as open
 * while an Open() call is less than four seconds old, an NPC is using it, or the player is behind
 * it. Each change of that state starts TryToOpen, which waits for any running animation before it
 * plays the sound and tweens.
 */
using System.Collections.Generic;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;
using System;

public class Door : MonoBehaviour
{

    public Mode mode;

    public bool animating;
    public float targetEuler;


    public Vector3 offset_forSlide;

    Vector3 startPosition_forSlide;

    public enum Mode {rotateOpen, slideOpen}

 

    float openUntil;

    public bool isOpen;

    public bool npcIsUsing;

    [NonSerialized]
    public bool playerIsBehindDoor;

    public void Open()
    {
        // Each call pushes the closing time back to four seconds from now.
        openUntil = Time.time + 4;
    }

    void Update() {
        bool newOpen = Time.time < openUntil || npcIsUsing || playerIsBehindDoor;
        if( newOpen != this.isOpen ) {
            this.isOpen = newOpen;
            // Open turns the door to targetEuler degrees of yaw; closed turns it back to 0.
            StartCoroutine(TryToOpen(this.isOpen ? this.targetEuler : 0));
        }
    }

    public UnityEngine.AI.NavMeshObstacle obstacle;

    void Awake() {
        this.startPosition_forSlide = transform.localPosition;
        this.obstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
        if( this.obstacle != null ) {
            this.obstacle.enabled = true;
        }
    }

    IEnumerator TryToOpen(float rotation)
    {
        // Waiting here queues state changes so that one tween runs at a time.
        while(animating)
        {
            yield return null;
        }


        AudioManager.I().PlaySequence3D(AudioLibrary.Get().doorOpen, this.transform.position);

        this.animating = true;
        var tween = OpenDoor(rotation);
        while(tween.isRunning())
        {
            yield return null;
        }
        this.animating = false;

    }
    
        
        
        

    ITween<Vector3> OpenDoor(float rotation)

    {
        ITween<Vector3> tween = null;
        // Rotate mode uses the rotation argument; slide mode reads isOpen when the tween is built,
        // not when the change was queued.
        if( this.mode == Mode.rotateOpen ) {
            tween = transform.ZKlocalEulersTo(new Vector3(0,rotation,0),0.25f).setEaseType(GraphicsLibrary.Get().doorEase);
        } else {
            // Slide mode targets start+offset when open and the start position when closed.
            tween = transform.ZKlocalPositionTo(this.isOpen ? this.startPosition_forSlide + this.offset_forSlide : this.startPosition_forSlide,0.5f).setEaseType(GraphicsLibrary.Get().doorSlideEase);
        }
        tween.start();
        return tween;


    }
    
}
