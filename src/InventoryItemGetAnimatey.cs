/*
 * Plays a bounce animation on a given mesh, one request at a time. A separate bouncer object runs
 * the animation clip. Each frame, its local transform is copied onto the displayed mesh object,
 * which is created once and reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryItemGetAnimatey : MonoBehaviour
{
    Transform animatedItem;
    MeshFilter meshFilter;
    bool amAnimating;
    Animation bouncer;

    public void QueueAnimateItem(Mesh m, float speed = 1, AudioSequence plop = null) => StartCoroutine(QueueAnimateItemRoutine(m,speed,plop));

    IEnumerator QueueAnimateItemRoutine(Mesh m, float speed, AudioSequence plop)
    {
        // Requests wait here until the current animation ends, so they play in turn.
        while (amAnimating)
            yield return null;
        StartCoroutine(AnimateItem(m, speed, plop));
    }

    IEnumerator AnimateItem(Mesh m, float speed, AudioSequence plop)
    {
        // The sound plays when the animation begins, not when the request is queued.
        if(plop != null)
            AudioManager.I().PlaySequence(plop);
        amAnimating = true;
        if(meshFilter == null)
        {
            meshFilter = HelperMonkey.MakeMesh_OldSwatch(m).GetComponent<MeshFilter>();
            meshFilter.transform.SetParent(transform, false);
            animatedItem = meshFilter.transform;
        }
        else
        {
            meshFilter.sharedMesh = m;
        }
        if (bouncer == null)
            bouncer = GameObject.Instantiate(OobletLibrary.Get().rootBouncer).GetComponent<Animation>();
        bouncer.clip = OobletLibrary.Get().clips[4];
        // Speed scales the clip's playback rate, so a speed of 2 plays it in half the time.
        bouncer[bouncer.clip.name].speed = speed;
        bouncer.Play();
        while(bouncer.isPlaying)
        {
            animatedItem.localScale = bouncer.transform.localScale;
            animatedItem.localRotation = bouncer.transform.localRotation;
            animatedItem.localPosition = bouncer.transform.localPosition;
            yield return null;
        }
        amAnimating = false;
    }
}
