/*
 * Asks the player whether to start a Tinstle town project, showing its description and any
 * requirement. Init points a cutscene camera at the project before filling the panel; Init_NoCam
 * fills it without moving the camera. If the player accepts a project that is not locked, the
 * panel closes and the action event runs. Cancel closes the panel without running it.
 */
using UnityEngine;
using TMPro;
using TownProjects;

public class UI_TinstleTaskInitiate : UI_Panel, IRecordInstance
{
    public static UI_TinstleTaskInitiate instance;
    public RectTransform tpRoot;

    public GameObject beaconMsg;
    public CameraSetting camSetting;
    /// <summary>
    /// Per-project camera offsets indexed by (int)tag, so each array needs an entry for every tag
    /// used.
    /// </summary>
    public float[] camOffsets;
    public float[] camOffsets2;
    bool isLocked;
    bool cheat;
    bool noCam;
    public ContainedText tpheader;
    public ContainedText toDoContainer;
    public ContainedText requirementContianer;
    public MyContentSizeFitter fitter;

    public delegate void DoThis();
    /// <summary>
    /// Runs on close only after Yes has been accepted. Init_NoCam clears it, so subscribers must be
    /// added after Init.
    /// </summary>
    public event DoThis action;
    public event DoThis cancelAction;
    bool didYes;
    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Counts a missing instance as closed.
    /// </summary>
    public static bool ClosedOrClosing()
    {
        if(instance == null)
        {
            return true;
        }
        if(instance.closing)
        {
            return true;
        }

        return false;

    }

    public void Init(TownProjects.TownProjectTag tag, Transform _target, CameraSetting overrideCam=null)
    {
        // The project's indicator is the camera target when one is found; otherwise the passed
        // transform is used.
        Transform target = _target;
        TownProjectIndicator tpi = TownProjectIndicator.Find(tag);
        if(tpi != null)
        {
            target = tpi.transform;
        }
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
        CameraLerp.instance.ChangeTarget(target);
        CameraSetting currCamSetting = null;
        if (overrideCam == null)
        {
            // The template camera setting is copied before the per-project offsets are applied, so
            // the += on height does not build up on the shared asset across calls.
            currCamSetting = Instantiate(camSetting);

            currCamSetting.orientationOffsetFromTarget = camOffsets[(int)tag];
            currCamSetting.height += camOffsets2[(int)tag];
        }
        else
        {
            currCamSetting = overrideCam;
        }
        CameraLerp.instance.SwitchState(currCamSetting);
        Init_NoCam(tag);
        // Set after Init_NoCam, which sets noCam to true, so that closing resets the camera and
        // game state only for panels opened through Init.
        noCam = false;
    }

    internal void DisplayBeaconMessage()
    {
        if (beaconMsg != null)
        {
            beaconMsg.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the parent of the first AltButtonJuice2 under the panel.
    /// </summary>
    public void NoButton()
    {
        AltButtonJuice2 noBtn = GetComponentInChildren<AltButtonJuice2>();
        noBtn.gameObject.transform.parent.gameObject.SetActive(false);
    }

    public void Init_NoCam(TownProjects.TownProjectTag tag)
    {
        noCam = true;
        isLocked = TownProjectState.Get(tag).EV().IsLocked();
        action = null;
        RenderTownProject(tag, tpRoot);
        // A locked project disables the first AltButtonJuice2 under the panel.
        if (isLocked)
        {
            GetComponentInChildren<AltButtonJuice2>().Disable();
        }
    }

    private void RenderTownProject(TownProjectTag tag, RectTransform tpRootv)
    {
        tpheader.SetText(TownProject.Get(tag).projectDescription);
        toDoContainer.SetText(TownProject.Get(tag).description);

        if (TownProject.Get(tag).DisplayUnlockRequirement())
        {
            requirementContianer.gameObject.SetActive(true);
            requirementContianer.SetText(TownProject.Get(tag).GetRequirementText());
        }
        else
        {
            // Without a displayed requirement the container is hidden; a task with a requirement
            // shows it again.
            requirementContianer.gameObject.SetActive(false);
        }

        // Resizes after the texts change and the requirement box is shown or hidden.
        fitter.Resize(true);
    }

    public void Yes()
    {
        // The cheat flag lets Yes go through even when the project is locked.
        if (!isLocked || cheat)
        {
            didYes = true;
            BeginClose();
        }
        else
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You can't do this task yet!");
        }
    }

    public override void OnPanelIsClosing()
    {
        base.OnPanelIsClosing();
        if (!noCam)
        {
            CameraLerp.InstantDefault();
            GameManager.I().GoToNormalState();
        }
        // The action runs only after Yes, and only after the camera has been reset.
        if(didYes)
        {
            if (action != null)
            {
                action.Invoke();
            }
        }
    }

    public void Update()
    {
        // Cancel is ignored once closing has begun, so BeginClose is not called twice.
        if (closing)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
