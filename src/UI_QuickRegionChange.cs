/*
 * Quick-travel picker that lists every region in a fixed set except the one the player is in. Each
 * row is checked against unlock rules: blocked rows are drawn disabled, and submitting one shows a
 * tutorial hint for 10 seconds explaining why. The CantGo methods share one shape: react false is
 * a silent check used while drawing, and react true also shows the hint; each returns true when
 * travel is blocked. An open region either opens the mamoonia tower task prompt, when that task is
 * available, or closes the picker and launches the lander balloon to it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using TownProjects;
using UnityEngine;

public class UI_QuickRegionChange : UI_Panel, IRecordInstance
{
    public static UI_QuickRegionChange instance;

    List<SceneTag> scenes;

    public ListBehaviourHandler lbh;
    public GameObject noDestinations;
    public TutorialTextObject badgetownTowerReq;
    public TutorialTextObject mamooniaNotActiveReq;
    public TutorialTextObject genericCant;
    public TutorialTextObject nullwhereNotActiveReq;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Mamoonia needs the badgetown oobnet tower done, and the mamoonia tower active or done. The
    /// first unmet condition picks the hint.
    /// </summary>
    bool CantGoToMamoonia(bool react)
    {
        if (!TownProjectState.Get(TownProjectTag.badgetownOobnetTower).IsDone())
        {
            if (react)
            {
                NoGo(badgetownTowerReq);
            }
            return true;
        }
        if (!TownProjectState.Get(TownProjectTag.mamooniaTower).IsActive() && !TownProjectState.Get(TownProjectTag.mamooniaTower).IsDone())
        {
            if (react)
            {
                NoGo(mamooniaNotActiveReq);
            }
            return true;
        }
        return false;
    }

    bool CantGoToNullwhere(bool react)
    {
        if (!TownProjectState.Get(TownProjectTag.badgetownOobnetTower).IsDone())
        {
            if (react)
            {
                NoGo(badgetownTowerReq);
            }
            return true;
        }

        // Nullwhere needs the badgetown tower done, the nullwhere tower active or done, and the
        // mamoonia event chain done or the mamoonia tower done. If either of the last two is
        // missing, the nullwhere hint is shown.
        bool active = TownProjectState.Get(TownProjectTag.nullwhereTower).IsActive() || TownProjectState.Get(TownProjectTag.nullwhereTower).IsDone();

        if(!(QuestManager.I().mamoonia_state == EventChain_Mamoonia.EventState.done || TownProjectState.Get(TownProjectTag.mamooniaTower).IsDone()))
        {
            active = false;
        }

        if (!active)
        {
            if (react)
            {
                NoGo(nullwhereNotActiveReq);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Used for destinations that are always blocked.
    /// </summary>
    bool CantGoHere(bool react)
    {
        if (react)
        {
            NoGo(genericCant);
        }
        return true;
    }

    void NoGo(TutorialTextObject v)
    {
        StartCoroutine(NoGo_R(v));
    }

    IEnumerator NoGo_R(TutorialTextObject v)
    {
        StopAllCoroutines();
        v.ShowIfNotShowing();
        // Real-time wait, so the hint times out even when the game's time scale is zero; after it
        // the shown tutorial text is ended.
        yield return new WaitForSecondsRealtime(10);
        TutorialTextLibrary.Get().End();
    }

    private void Awake()
    {
        UIManager.I().GetPanel<UI_GenericModal>(null, 3);
    }

    public override void OnPanelIsClosing()
    {
        // The modal and any hint are closed with the picker so neither outlives it.
        UI_GenericModal.CloseIfInstanced();
        TutorialTextLibrary.Get().End();
    }

    private void Start()
    {
        scenes = new List<SceneTag>
        {
            SceneTag.mamoonia,
            SceneTag.nullwhereTrail,
            SceneTag.portForward,
            SceneTag.newBadgetown_whitebox,
        };

        // The current scene is dropped from the list. List.Remove changes nothing when the scene
        // isn't one of the destinations, and an empty list shows the noDestinations notice.
        scenes.Remove(GameManager.I().WhatSceneAreWeIn());

        lbh.renderDelegate += RenderScene;
        lbh.submitDelegate += SubmitScene;
        lbh.FillList(scenes.Count);
        noDestinations.SetActive(scenes.Count == 0);
    }

    void RenderScene(int index, Transform root)
    {
        //consts
        SceneTag scene = scenes[index];

        //work:
        bool disabled = SceneDisabled(scene, false);

        // portForward gets a coming-soon badge and, through CantGoHere, is always disabled.
        bool comingSoon = scene == SceneTag.portForward;
        root.Find("btn/comingSoon").gameObject.SetActive(comingSoon);
        if (disabled)
        {
            // Drawing only disables the button; SubmitScene checks again with react true so a
            // blocked pick still shows its hint.
            root.GetComponentInChildren<AltButtonJuice2>().Disable();
        }

        root.Find("btn/text").GetComponent<TMP_Text>().text = SceneInfo.Get(scenes[index]).sceneVisualName;

    }

    /// <summary>
    /// Scenes with no case here, such as the badgetown whitebox, are never blocked.
    /// </summary>
    bool SceneDisabled(SceneTag scene, bool react)
    {
        switch (scene)
        {
            case SceneTag.mamoonia:
                return CantGoToMamoonia(react);
            case SceneTag.nullwhereTrail:
                return CantGoToNullwhere(react);
            case SceneTag.portForward:
                return CantGoHere(react);
            default:
                return false;
        }
    }


    void SubmitScene(int index, Transform root)
    {
        if (SceneDisabled(scenes[index], true))
        {
            return;
        }

        // A true result means SceneAction dealt with the pick itself, so the picker stays open and
        // no balloon launches.
        if(SceneAction(scenes[index]))
        {
            return;
        }
        
        BeginClose();
        FindObjectOfType<LanderBalloon>().LaunchBalloon(scenes[index]);
    }

    private bool SceneAction(SceneTag sceneTag)
    {
        if (sceneTag == SceneTag.mamoonia)
        {
            // While the mamoonia tower task is available, picking mamoonia opens the task prompt
            // instead of travelling, and confirming it begins the tower project.
            if (TownProjectState.Get(TownProjectTag.mamooniaTower).Status == TownProjectStatus.available)
            {
                UIManager.I().GetPanel<UI_TinstleTaskInitiate>(null, 1).Init_NoCam(TownProjectTag.mamooniaTower);
                UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjectTag.mamooniaTower).Begin;
                return true;
            }
            return false;
        }
        return false;
    }


    private void Update()
    {
        if (closing)
        {
            return;
        }
        // Cancel is ignored while a newer modal, such as the task prompt, sits above this panel.
        if (UIManager.I().NewerModalsExist(this))
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
