/*
 * Turns the analog movement axes into discrete, key-repeat style direction presses. Each frame,
 * Update reads two axes from Rewired player 0 and snaps them to -1, 0 or 1. It then feeds each
 * Direction tracker, which sets now on the first frame of a hold and again each time an interval
 * from NumberLibrary's repeatInputIntervals passes. Intervals are picked by how many presses have
 * fired, and the last entry repeats once they run out. The component moves its own transform one
 * unit for each direction that fires.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RepeatInput : MonoBehaviour
{
    [Serializable]
    public class Direction
    {
        public bool holding;
        public bool now;
        public float nextRepeat;
        public int instances;

        public void Input(int positiveDirection, int direction)
        {
            // While the free camera runs in any scene other than the player farm, the tracker is
            // reset every frame. No press fires, and a hold that begins afterwards starts again
            // from the first interval.
            if (NewFreeCam.freeCamRunning && GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm)
            {
                holding = false;
                now = false;
                instances = 0;
                return;
            }



            // positiveDirection is the snapped axis value this tracker listens for: left and down
            // pass -1, right and up pass 1.
            if (positiveDirection == direction)
            {
                // some sort of input
                if (!holding)
                {
                    holding = true;
                    now = true;

                    // The first frame of a hold fires at once and schedules the next press.
                    // Example: with intervals {0.5, 0.1}, the second press comes 0.5s later and
                    // every later one 0.1s apart.
                    nextRepeat = Time.unscaledTime + TimeBetween(instances);
                    instances++;
                }
                else if (holding)
                {
                    // now is true only on frames where the scheduled time has passed, so each
                    // repeat is a one-frame pulse. Unscaled time keeps repeats going when the time
                    // scale is zero.
                    now = Time.unscaledTime >= nextRepeat;
                    if (now)
                    {
                        nextRepeat = Time.unscaledTime + TimeBetween(instances);
                        instances++;
                    }
                }
            }
            else
            {
                // no input
                now = false;
                // Clearing instances on release makes the next hold begin at the first interval
                // again.
                holding = false;
                instances = 0;
            }
        }

        private float TimeBetween(int instances)
        {
            // Once instances passes the last index, the last interval is reused. Example: with 3
            // entries, instances 5 returns entry 2.
            if (instances > NumberLibrary.Get().repeatInputIntervals.Length - 1)
            {
                return NumberLibrary.Get().repeatInputIntervals[NumberLibrary.Get().repeatInputIntervals.Length - 1];
            }
            else
            {
                return NumberLibrary.Get().repeatInputIntervals[instances];
            }
        }
    }
    // easy checking access
    public Direction left;
    public Direction right;
    public Direction up;
    public Direction down;

    public float horizfl;
    public float vertfl;
    public int horiz;
    public int vert;

    private Rewired.Player controller;
    public static RepeatInput instance;

    private void Awake()
    {
        left = new Direction();
        right = new Direction();
        up = new Direction();
        down = new Direction();
    }
    private void Update()
    {
        horizfl = Controller().GetAxisRaw("movement_horiz");
        vertfl = Controller().GetAxisRaw("movement_vert");

        // The axis must pass ±0.8 to count. Example: 0.5 gives 0, 0.9 gives 1 and -0.85 gives -1.
        horiz = horizfl > 0.8f ? 1 : horizfl < -0.8f ? -1 : 0;
        vert = vertfl > 0.8f ? 1 : vertfl < -0.8f ? -1 : 0;

        // Every tracker is fed every frame, even when its axis is neutral, because that is how a
        // release is detected.
        left.Input(-1, horiz);
        right.Input(1, horiz);
        up.Input(1, vert);
        down.Input(-1, vert);

        if (left.now)
        {
            transform.position += Vector3.left * 1;
        }
        if (right.now)
        {
            transform.position += Vector3.right * 1;
        }
        if (up.now)
        {
            transform.position += Vector3.up * 1;
        }
        if (down.now)
        {
            transform.position += Vector3.down * 1;
        }
    }

    public Rewired.Player Controller()
    {
        if (controller == null)
        {
            // Player 0 is fetched once and cached on first use.
            controller = ReInput.players.GetPlayer(0);
        }

        return controller;
    }

    public static RepeatInput I()
    {
        // If nothing has set instance, this creates a new object holding the component. Later
        // calls return that same one.
        if (instance == null)
            instance = new GameObject().AddComponent<RepeatInput>();

        return instance;
    }
}
