/*
 * Lever whose behaviour depends on its leverTag string. CanBeInteractedWith gates the "mamoonia",
 * "badgetown" and "nullwhere" levers on their event chain or town project state, and allows every
 * other tag. PullLever sends mamoonia and nullwhere pulls to their event chains. All other tags go
 * to the town projects chain, but only once the SCOOP money flag is set. ShowOn turns the first
 * child to 50 degrees on X, either tweened or instantly.
 */
using Prime31.ZestKit;
using UnityEngine;
public class OobnetLever : MonoBehaviour, IInteractable
{
    public string leverTag;

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0) i.completeAction += this.PullLever;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public bool CanBeInteractedWith()
    {
        if (leverTag == "mamoonia")
        {
            return EventChain_Mamoonia.instance != null && EventChain_Mamoonia.instance.GetES() == EventChain_Mamoonia.EventState.inTower_afterCutscene;
        }
        if (leverTag == "badgetown")
        {
            return TownProjectState.Get(TownProjects.TownProjectTag.badgetownOobnetTower).IsActive();
        }
        if (leverTag == "nullwhere")
        {
            return EventChain_NullwhereTrail3.instance != null && EventChain_NullwhereTrail3.GetES() == EventChain_NullwhereTrail3.EventState.defeatedPezboot;
        }
        return true;
    }

    public void PullLever(PlayerInteraction i)
    {
        if (leverTag == "mamoonia")
        {
            PullLever_Mamoonia();
            return;
        }
        if (leverTag == "nullwhere")
        {
            PullLever_Nullwhere();
            return;
        }
        // Until the money flag is set, pulling any other tag, including "badgetown", silently does
        // nothing.
        if (!WorldEventChain.GetBool(WorldEventChain.ValueKey.SCOOP_has_money_been_given))
        {
            return;
        }
        EventChain_TownProjects.instance.LeverPulled(this);
    }

    void PullLever_Mamoonia()
    {
        EventChain_Mamoonia.instance.LeverPulled();
    }

    void PullLever_Nullwhere()
    {
        EventChain_NullwhereTrail3.instance.LeverPulled();
    }

    public void ShowOn(bool animate)
    {
        // The lever handle must be this object's first child.
        var lever = transform.GetChild(0);
        Vector3 euler = new Vector3(50f, 0f, 0f);
        if (animate)
        {
            lever.ZKlocalEulersTo(euler, 0.5f).setEaseType(EaseType.BackOut).start();
            return;
        }
        lever.localEulerAngles = euler;
        return;
    }

    void Awake()
    {
        // Shows a badgetown lever already pulled, without animation, once its project is done or
        // its timer is done.
        if (leverTag == "badgetown" && TownProjectState.Get(TownProjects.TownProjectTag.badgetownOobnetTower).IsDoneOrTimerDone())
        {
            ShowOn(false);
            return;
        }
    }
}
