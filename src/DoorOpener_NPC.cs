/*
 * Walks an NPC through a scene door and ends the NPC's journey segment. FullOpenRoutine_NPC moves
 * the NPC to the entry point, opens the doors, walks it inside and then calls RoutineComplete.
 * RoutineComplete stops every coroutine, destroys the NPC and its ooblets, ends the segment and
 * removes this component. TimeOutCheck runs alongside and forces the same completion if a step
 * takes more than ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorOpener_NPC : MonoBehaviour
{
    public SceneTag leadsToScene
    {
        get
        {
            return GetComponent<DoorToScene>().leadsToScene;
        }
    }
    public Transform goIntoHere
    {
        get
        {
            return GetComponent<DoorToScene>().goIntoHere;
        }
    }
    public Transform enterFromHere
    {
        get
        {
            return GetComponent<DoorToScene>().enterFromHere;
        }
    }

    float routineTimer_timeBegan;
    public static DoorOpener_Player lastDoorInteractedWith;

    private NPCController npc;
    private NPCJourney journey;

    public IEnumerator FullOpenRoutine_NPC(NPCController npc, NPCJourney journey)

    {
        this.npc = npc;
        this.journey = journey;
        StartCoroutine(TimeOutCheck());

        yield return StartCoroutine( TimeoutRoutine(MoveToEnterFromHere()));



        GetComponent<DoorToScene>().OpenDoors();

        yield return StartCoroutine( TimeoutRoutine(MoveInside()));

        RoutineComplete();




    }
    IEnumerator TimeOutCheck()
    {
        routineTimer_timeBegan = Time.unscaledTime;

        while(true)
        {
            // Unscaled time keeps the timeout running even when the time scale is slowed or
            // paused.
            if(Time.unscaledTime - routineTimer_timeBegan > 10)
            {
                RoutineComplete();
                yield break;
            }
            
            yield return null;
        }
    }

    void RoutineComplete()
    {
        StopAllCoroutines();

        npc.DestroySelfAndOoblets();

        journey.EndSegment(npc);


        Destroy(this);
    }

    IEnumerator TimeoutRoutine(IEnumerator Routine)
    {
        // Restarting the clock here gives each walking step its own ten-second window.
        routineTimer_timeBegan = Time.unscaledTime;
        yield return StartCoroutine(Routine);
    }
    IEnumerator MoveToEnterFromHere()
    {
        npc.DontAllowInteraction();
        npc.agentDriver.NoAvoidance();
        if(npc != null) { npc.agentDriver.CancelDestination(); }

        npc.WalkToHere(enterFromHere,false,true);








        while(!npc.agentDriver.ReachedTarget())
        {
            yield return null;
        }

    }



    IEnumerator MoveInside()
    {
        yield return new WaitForSeconds(0.25f);
        npc.WalkToHere(goIntoHere,false,true);





        while(!npc.agentDriver.ReachedTarget())
        {
            yield return null;
        }

    }

}
