/*
 * Shows an overworld landing marker whose base ring and trail of dots react to the player's
 * distance, and starts a balloon scene transition to its location when the player confirms while
 * nearby. Update strings the dots toward the player every frame and starts the Near or NotNear
 * tween only when the near flag flips. Once loading begins, Update skips everything except the
 * dots.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;

public class OverworldLandingTrigger : MonoBehaviour
{
    /// <summary>
    /// The last element is the base ring, and every earlier element is a trail dot.
    /// </summary>
    public Transform[] circles;

    public float baseScale_on = 81;
    public float baseScale_off = 40;
    public float dotScale = .5f;

    public bool near;

    public float distanceA = 10;
    public float distanceB = 5;

    public SceneTag location;


    public bool sceneIsAlreadyLoading;

    public Sprite indicator;

    public Color colorA;
    public Color colorB;



    public void Start() {
        UIManager.I().GetPanel<UI_OverworldIndicators>().MeImHere(this);    
        StartCoroutine(NotNear());
    }

    private void LerpyDots() {
        if (Player.instance == null) {
            return;
        }

        // The dots stretch toward a point 80% of the way to the player, not toward the player
        // itself. With four circles, the three dots sit at 25%, 50% and 75% of that span, and the
        // loop bound leaves out the base ring.
        Vector3 playerPos = Vector3.Lerp(transform.position, Player.instance.transform.position, .8f);
        for (int i = 0; i < circles.Length - 1; i++) {
            float lerpVal = (i + 1) * .25f;
            circles[i].transform.position = Vector3.Lerp(transform.position, playerPos, lerpVal);
        }
    }

    public static OverworldLandingTrigger FindTrigger(SceneTag scene) {
        OverworldLandingTrigger[] trackers = FindObjectsOfType<OverworldLandingTrigger>();
        foreach (var item in trackers) {
            if (item.location == scene) {
                return item;
            }
        }

        // If no trigger matches, the first one found is returned instead.
        return trackers[0];
    }

    public void Update() {
        LerpyDots();

        if (sceneIsAlreadyLoading) {
            return;
        }
        if (Player.instance == null) {
            return;
        }

        bool testNear = false;
        if (HelperMonkey.FlattenedDistance(Player.instance.transform.position, transform.position) < distanceA) {
            testNear = true;
        }
        else { testNear = false;  }

        // Comparing before assigning means a tween coroutine starts only when the player actually
        // crosses distanceA, not on every frame.
        if (near != testNear) {
            near = testNear;
            if (!near) {

                StartCoroutine(NotNear());
            }
            else {

                StartCoroutine(Near());
            }
        }

        if (InputController.I().ConfirmButton() && near) {

            // This is set first so that later frames return early and the confirm press cannot
            // queue a second transition.
            sceneIsAlreadyLoading = true;
            GameManager.I().sceneTransition = new SceneTransition(location, .4f, .4f, SceneTransition.TravelMode.balloon);
            GameManager.I().sceneTransition.enterNormalMode = false;
            GameManager.I().BeginLoadScene();

            UIManager.I().GetPanel<UI_OverworldIndicators>().BeginClose();

       
        }
    }


    IEnumerator NotNear() {
        for (int i = 0; i < circles.Length; i++) {
            float myTestScale = 0;
            // Dots shrink to zero here, and only the base ring keeps a visible size. Each circle
            // starts 0.05 s after the previous one, which gives a ripple.
            if (i == circles.Length - 1) {
                myTestScale = baseScale_off;
            }
            
            circles[i].transform.ZKlocalScaleTo(Vector3.one * myTestScale, .3f).setEaseType(EaseType.BackOut).start();
            circles[i].GetComponent<MeshRenderer>().material.ZKcolorTo(colorA, .3f, "_Color").start();

            yield return new WaitForSeconds(.05f);
        }
    }

    IEnumerator Near() {
        for (int i = 0; i < circles.Length; i++) {
            float myTestScale = dotScale;
            if (i == circles.Length - 1) {
                myTestScale = baseScale_on;
            }
            
            circles[i].transform.ZKlocalScaleTo(Vector3.one * myTestScale, .3f).setEaseType(EaseType.BackOut).start();
            circles[i].GetComponent<MeshRenderer>().material.ZKcolorTo(colorB, .3f, "_Color").start();

            yield return new WaitForSeconds(.05f);
        }
    }
}
