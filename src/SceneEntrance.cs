/*
 * Marks an entrance to connectedScene. On Awake, unless a door is already assigned, it picks the
 * first DoorHelper in the scene whose leadsToScene matches. Child transforms named "player" and
 * "npc" serve as placement points.
 */
using UnityEngine;

public class SceneEntrance : MonoBehaviour
{
    public float playerWalkDistance = 3;
    public DoorHelper door;
    public SceneTag connectedScene;

    private void Awake()
    {
        Door();
    }
    public DoorHelper Door()
    {
        if (door == null)
        {
            // If no DoorHelper matches, door stays null and the search runs again on the next
            // call.
            DoorHelper[] all = FindObjectsOfType<DoorHelper>();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].leadsToScene == connectedScene)
                {
                    door = all[i];
                    break;
                }
            }
        }
        return door;
    }
    public Transform Player()
    {
        return transform.Find("player");
    }
    public Transform NPC()
    {
        return transform.Find("npc");
    }
}
