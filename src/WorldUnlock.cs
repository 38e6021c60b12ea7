/*
 * Stands for an unfinished town project in the world. Init must run first, since every other
 * method reads townProject. Interacting opens the unlock panel, enters the cutscene state and
 * zooms the camera; unlocking marks the project done, and cancelling returns to normal. The object
 * destroys itself once the project reports done or its timer done.
 */
using UnityEngine;
public class WorldUnlock : MonoBehaviour, IInteractable
{
    private TownProjectState townProject;
    public GameObject unlockedPrefab;
    public void Init(TownProjectState project)
    {
        townProject = project;
        // Destroys the object at once if the project is already finished.
        Refresh();
    }
    public bool CanBeInteractedWith()
    {
        return townProject.EV().CanInteractWithWorldUnlock();
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0 && !townProject.IsDoneOrTimerDone())
        {
            i.completeAction += Interact;
        }
    }
    public void Interact(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_WorldUnlock>().Init(townProject, this);
        // Subscribes to the panel's instance events so that its buttons call back into this
        // object.
        UI_WorldUnlock.instance.unlockAction += DefaultUnlockAction;
        UI_WorldUnlock.instance.cancelAction += End;
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.InstantSwitch(transform, "zoom");
    }
    public void End()
    {
        GameManager.I().TransitionState(GameManager.GameState.normal);
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
    }
    public void DefaultUnlockAction()
    {
        // House fix-up hands this object to the event chain, frunbuns returns leaving the cutscene
        // in place, and any other project ends the cutscene, then Refresh destroys the object if
        // the project now reports done.
        townProject.BeDone();
        if (townProject.id == TownProjects.TownProjectTag.houseFixUp0)
        {
            EventChain_TownProjects.instance.HouseFixupDone(this);
            return;
        }
        if (townProject.id == TownProjects.TownProjectTag.frunbuns)
        {
            return;
        }
        End();
        Refresh();
    }
    public void Refresh()
    {
        if (!townProject.IsDoneOrTimerDone())
        {
            return;
        }
        Destroy(gameObject);
    }
}
