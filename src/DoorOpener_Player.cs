/*
 * Runs the player's side of walking through a door into another scene. Its properties read the
 * destination and both waypoints from the DoorToScene on the same object, so that component must
 * be present. OpenDoor first lets OverrideDoorInteraction refuse entry, either with a spoken
 * reason and a locked sound or through a town-project handler. Otherwise a coroutine enters
 * cutscene state, walks the player to enterFromHere, opens the doors, walks them to goIntoHere and
 * starts loading the scene. A 3.5 second watchdog shares routineTimer_timeBegan with the walking
 * steps and forces the scene load if a walk stalls.
 */
using System.Collections;
using UnityEngine;

public class DoorOpener_Player : MonoBehaviour
{
    /// <summary>
    /// Unscaled start time of the current walking step; TimeoutRoutine resets it at each step and
    /// TimeOutCheck reads it every frame.
    /// </summary>
    private float routineTimer_timeBegan;

    /// <summary>
    /// Set on every OpenDoor call before any refusal check, so it names the last door tried even
    /// when entry was refused.
    /// </summary>
    public static DoorOpener_Player lastDoorInteractedWith;

    /// <summary>
    /// Each access calls GetComponent, so the value follows the DoorToScene's current destination.
    /// </summary>
    public SceneTag leadsToScene { get { return GetComponent<DoorToScene>().leadsToScene; } }
    public Transform goIntoHere { get { return GetComponent<DoorToScene>().goIntoHere; } }
    public Transform enterFromHere { get { return GetComponent<DoorToScene>().enterFromHere; } }


    public void NotOpen(PlayerInteraction i)
    {
        // Player is hitting a button approaching a closed shop. Tell them why
        SeemsClosed(leadsToScene);
    }
    
    public void OpenDoor(PlayerInteraction i)
    {
        lastDoorInteractedWith = this;


        // Override for special circumstances, like a locked, closed or under construction door
        if (OverrideDoorInteraction()) return;

        StartCoroutine(FullOpenRoutine_Player());
    }

    public static bool OutsideOfOpeningHours(SceneTag scene)
    {
        return !SceneInfo.SceneIsOpen(scene);
    }

    /// <summary>
    /// Returns false for doors without a destination, for the tower room, and for the seed shop
    /// while specialFeature_lockMeedsSeeds is on; every other destination may be opened.
    /// </summary>
    public bool CanOpenDoor()
    {
        if (leadsToScene == SceneTag.notApplicable) return false;

        if (leadsToScene == SceneTag.mamoonia_towerRoom) return false;

        if (leadsToScene == SceneTag.seedShop && GameManager.I().specialFeature_lockMeedsSeeds)
            return false;
        return true;
    }


    /// <summary>
    /// Returns true when it has already handled the interaction, which stops OpenDoor before the
    /// walk-in. Checks run in order: locked, then opening hours, then town projects. A locked door
    /// therefore never reports opening hours.
    /// </summary>
    private bool OverrideDoorInteraction()
    {
        // Door explicity says you can't open it pls cancel

        if (!CanOpenDoor())
        {
            SeemsLocked();
            return true;
        }


        // If this door scene is closed
        if (OutsideOfOpeningHours(leadsToScene))
        {
            SeemsClosed(leadsToScene);
            return true;
        }

        // If this door scene is under construction. We know certain doors are under construction based on event state
        TownProjects.TownProjectTag[] projectsToCheck = new TownProjects.TownProjectTag[] {
            TownProjects.TownProjectTag.mossprouts,
            TownProjects.TownProjectTag.peaksnubs,
            TownProjects.TownProjectTag.dancebarn,
            TownProjects.TownProjectTag.frunbuns,
            TownProjects.TownProjectTag.mimpins,
            TownProjects.TownProjectTag.openTownHall,
            TownProjects.TownProjectTag.badgetownOobnetTower,
            TownProjects.TownProjectTag.wildlands };

        // Stops at the first project whose event handler reports through DoorAction that it
        // handled this destination; later projects are not asked.
        foreach (TownProjects.TownProjectTag tag in projectsToCheck)
        {
            TownProjectState state = TownProjectState.Get(tag, true);
            if (state.EV().DoorAction(leadsToScene))
            {
                return true;
            }
        }


        return false;
    }


    /// <summary>
    /// Both walking steps go through TimeoutRoutine, so the watchdog restarts its 3.5 second window
    /// for each step rather than for the whole sequence.
    /// </summary>
    IEnumerator FullOpenRoutine_Player()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        // Started separately so it keeps counting while this routine waits on the walks.
        StartCoroutine(TimeOutCheck());

        yield return StartCoroutine(TimeoutRoutine(MoveToEnterFromHere()));

        // The doors open only after the player reaches the front waypoint.
        GetComponent<DoorToScene>().OpenDoors();

        yield return StartCoroutine(TimeoutRoutine(MoveInside()));

        // RoutineComplete stops every coroutine on this component, the watchdog included, so the
        // scene load is requested once.
        RoutineComplete();
    }

    IEnumerator TimeOutCheck()
    {
        routineTimer_timeBegan = Time.unscaledTime;
        while (true)
        {
            // For example, a step that began at 10.0 s and is still running at 13.6 s trips this
            // check. Unscaled time keeps the limit working even when the time scale is zero.
            if ((Time.unscaledTime - routineTimer_timeBegan) > 3.5f)
            {
                RoutineComplete();
                yield break;
            }

            yield return null;
        }
    }

    void RoutineComplete()
    {
        // Halts the open routine, its walking steps and the watchdog together, whichever of them
        // called here.
        StopAllCoroutines();

        // The destination scene is read from DoorToScene at this moment.
        GameManager.I().sceneTransition = new SceneTransition(leadsToScene, 0.4f, 0.4f, SceneTransition.TravelMode.walk);
        GameManager.I().BeginLoadScene();
    }


    IEnumerator TimeoutRoutine(IEnumerator Routine)
    {
        routineTimer_timeBegan = Time.unscaledTime;

        yield return StartCoroutine(Routine);
    }


    IEnumerator MoveToEnterFromHere()
    {
        // Keeps the player facing along the waypoint's forward direction while walking there.
        Player.instance.SetPathTargetWithFixedOrientation(enterFromHere.position, enterFromHere.position + enterFromHere.forward);


        

        // Ignores height: arriving within 0.2 units on the ground plane counts as reached.
        while (HelperMonkey.FlattenedDistance(Player.instance.transform.position, enterFromHere.transform.position) > 0.2f)
        {
            yield return null;
        }
    }

    IEnumerator MoveInside()
    {
        // A short pause after the doors were told to open, before the player walks in.
        yield return new WaitForSeconds(0.25f);
        Player.instance.SetPathTarget(goIntoHere.position, false, 0);

        while (HelperMonkey.FlattenedDistance(Player.instance.transform.position, goIntoHere.position) > 0.2f)
        {
            yield return null;
        }
    }
    

    public static void ConstructionInProgress()
    {
        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "The sign says: \"Construction in progress. Come back tomorrow!\"", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
    }

    /// <summary>
    /// A count of exactly 1 gets its own wording; any other count is substituted for [n].
    /// </summary>
    public static void NotEnoughOoblets(int n)
    {
        if (n == 1)
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I shouldn't go there without at least one ooblet ready to dance...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
        else
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I shouldn't go there without [n] or so ooblets ready to dance...".Replace("[n]", n.ToString()), DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
    }


    public static void SeemsLocked()
    {
        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "It's locked!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        AudioManager.I().PlaySequence(AudioLibrary.Get().doorLocked);
    }

    /// <summary>
    /// A door with no destination is reported as locked instead. Otherwise the default line is
    /// replaced when opening is under 120 ticks away or closing was under 120 ticks ago.
    /// Opening-soon wins if both hold.
    /// </summary>
    public static void SeemsClosed(SceneTag scene)
    {
        if (scene == SceneTag.notApplicable)
        {
            SeemsLocked();
            return;
        }

        string s = "They're not open right now...";
        // OpeningSoon also stores timeTilOpen, which the next line reads, so this call must come
        // first.
        if (OpeningSoon(scene))
        {
            s = "They're not open yet, but they'll open in [x] seconds!".Replace("[x]", timeTilOpen.ToString());
        }
        else if (RecentlyClosed(scene))
        {
            s = "Oh boo, they just closed!";
        }



        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, s, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        AudioManager.I().PlaySequence(AudioLibrary.Get().doorLocked);
    }


    /// <summary>
    /// Shared static scratch value, written by OpeningSoon and read by SeemsClosed straight after.
    /// </summary>
    static int timeTilOpen;
    static bool OpeningSoon(SceneTag scene)
    {
        if (scene == SceneTag.notApplicable) return false;

        // For example, opening at 480 with the clock at 400 gives 80. That lies between 0 and 120,
        // so the message says 80.
        timeTilOpen = SceneInfo.Get(scene).openingHours.min - GameManager.I().timeOfDayInTicks;

        return timeTilOpen > 0 && timeTilOpen < 120;
    }

    static bool RecentlyClosed(SceneTag scene)
    {
        if (scene == SceneTag.notApplicable) return false;

        // Wraps around a 1440-tick day. Closing at 1380 with the clock at 30 gives -1350; adding
        // 1440 gives 90, which is under 120, so the door counts as just closed.
        int timeSinceClosing = GameManager.I().timeOfDayInTicks - SceneInfo.Get(scene).openingHours.max;
        if (timeSinceClosing < 0) timeSinceClosing += 1440;

        return timeSinceClosing < 120;
    }
}
