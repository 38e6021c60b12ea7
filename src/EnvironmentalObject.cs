/*
 * Lets the player inspect a scenery object: on the main button it either hands the object to a
 * matching town-project handler or speaks the object's description as the player's thoughts.
 */
using UnityEngine;

public class EnvironmentalObject : MonoBehaviour, IInteractable
{
    public enum ObjTag { printyPress, deflatedBaloon, peaksnubsGate, cardboardDesk }

    public ObjTag objTag;
    public string description;
    
    
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += Describe;
        }
    }

    public void Describe(PlayerInteraction i)
    {
        // Each special tag first asks its handler; a true result means the handler took over and
        // no description is spoken. printyPress, and tags whose handler returns false, fall
        // through to the description.
        if (objTag == ObjTag.cardboardDesk && (TownProjectState.Get(TownProjects.TownProjectTag.openTownHall, true).EV() as TP_EventHandler_Townhall).InteractedWithDesk(transform))
        {
            return;
        } else
        if (objTag == ObjTag.deflatedBaloon && EventChain_TownProjects.instance.InteractedWithBalloon(transform))
        {
            return;
        } else if (objTag == ObjTag.peaksnubsGate && (TownProjectState.Get(TownProjects.TownProjectTag.peaksnubs, true).EV() as TP_EventHandler_Peaksnubs).InteractedWithGate(transform))
        {
            return;
        }

        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, description, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
    }

    public bool CanBeInteractedWith()
    {
        // The desk can be interacted with only while the openTownHall project status is available;
        // other objects always can.
        if (objTag == ObjTag.cardboardDesk) {
            return TownProjectState.Get(TownProjects.TownProjectTag.openTownHall, true).Status == TownProjects.TownProjectStatus.available;
        }

        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }


}
