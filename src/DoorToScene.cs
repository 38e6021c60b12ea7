/*
 * Makes a door lead to another scene and open automatically while someone is inside its detector
 * volume. Awake attaches a DoorOpener_Player and builds the detector list. DetermineAction then
 * routes the player's main button to that opener's NotOpen or OpenDoor, depending on opening
 * hours. Every frame, Update checks the player and their following ooblets against the detector
 * bounds and keeps the doors open while any of them is inside. NPC journeys that reach this door
 * get a DoorOpener_NPC added to run their own opening sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class DoorToScene : DoorHelper, IInteractable
{
    public Transform enterFromHere;
    public Transform goIntoHere;
    public Door[] doors;

    public MeshRenderer doorDetector;
    public MeshRenderer[] doorDetectors;

    DoorOpener_Player playerOpener;
    public bool setNavmeshToCarve = true;

    /// <summary>
    /// Returns no headers when the destination has no SceneInfo; otherwise returns a simple header
    /// with the scene's display name.
    /// </summary>
    public string[] FetchHeaders()
    {
        SceneInfo s = SceneInfo.Get(leadsToScene);
        if (s == null) return new string[0];

        return new string[] { "simple", s.sceneVisualName };
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // Only button 0 does anything; other presses add no action.
        if (i.btnPress == 0)
        {
            if (DoorOpener_Player.OutsideOfOpeningHours(leadsToScene))
            {
                i.completeAction += playerOpener.NotOpen;
            }
            else
            {
                i.completeAction += playerOpener.OpenDoor;
            }
        }
    }

    public void OpenDoors()
    {
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].Open();
        }
    }

    private void Update()
    {
        bool openDoors = DetectPlayerBehindDoor();
        // Ooblets are checked only when the player is not already inside.
        if (!openDoors) openDoors = PlayerOobletBehindDoor();

        for (int i = 0; i < doors.Length; i++)
        {
            // Every door gets the flag each frame, whether it is being set or cleared.
            doors[i].playerIsBehindDoor = openDoors;
        }
        if (openDoors) OpenDoors();
    }

    bool DetectPlayerBehindDoor()
    {
        if (Player.instance == null) return false;

        return IsWithInDoorBounds(Player.instance.transform.position);
    }

    bool PlayerOobletBehindDoor()
    {
        if (Player.instance == null) return false;

        // Check if there are any commisoners
        List<PlayerOoblet> commissioners = OobletManager.I().GetCurrentFollowBabies();
        // A null or empty follower list means no ooblet can be behind the door.
        if (commissioners == null || commissioners.Count == 0) return false;


        // If one of them is behind the door, ayo
        for (int i = 0; i < commissioners.Count; i++)
        {
            if (commissioners[i] == null) continue;
            if (commissioners[i].followBaby == null) continue;
            if (commissioners[i].followBaby.transform == null) continue;

            if (IsWithInDoorBounds(commissioners[i].followBaby.transform.position)) return true;
        }
        return false;
    }

    bool IsWithInDoorBounds(Vector3 position)
    {
        if (doorDetectors == null) return false;
        

        for (int i = 0; i < doorDetectors.Length; i++)
        {
            if (doorDetectors[i].bounds.Contains(position))
            {
                return true;
            }
        }

        return false;
    }

    public override void EndJourneySegmentForNPC(NPCJourney journey, NPCController npc)
    {
        if (doors == null || doors.Length == 0)
        {
            journey.EndSegment(npc);
            return;
        }

        

        // A new DoorOpener_NPC is added on each call, and the routine runs on that component
        // rather than on this door.
        DoorOpener_NPC opener = gameObject.AddComponent<DoorOpener_NPC>();
        opener.StartCoroutine(opener.FullOpenRoutine_NPC(npc, journey));
    }

    public override void NPCIsExiting()
    {
        OpenDoors();
    }



    private void Awake()
    {
        // Created here so DetermineAction always has an opener to subscribe to.
        playerOpener = gameObject.AddComponent<DoorOpener_Player>();


        if (doorDetector != null)
        {
            // When set, the single detector replaces any doorDetectors array assigned in the
            // inspector.
            doorDetectors = new MeshRenderer[] { doorDetector };
        }

        NavMeshObstacle nmo = gameObject.GetComponentInChildren<NavMeshObstacle>();
        if (nmo != null)
        {
            // Carving follows setNavmeshToCarve, which defaults to true.
            nmo.carving = setNavmeshToCarve;
        }
    }
}
