/*
 * Holds one player interaction with a target and/or hotbar item, and the callbacks and timings
 * that decide what happens. After construction, DetermineAction lets the target's interactor and
 * then the item's template fill in completeAction, tapAction, delays and animation tags. Begin
 * marks arrival and starts the animation and audio. The caller then polls CanComplete, calls
 * Complete, and polls CanEnd. Repeat actions count taps on the target's IRepeatActionHelper and
 * fire completeAction when the count reaches its requirement, while energy is checked and spent
 * through InventoryManager.
 */
using UnityEngine;

[System.Serializable]
public class PlayerInteraction
{
    public delegate void InteractionDelegate(PlayerInteraction i);
    public delegate void TapInteractionDelegate(PlayerInteraction i, bool finalTap);

    /// <summary>
    /// Receives each counted tap of a repeat action, with finalTap true on the tap that reaches the
    /// requirement.
    /// </summary>
    public event TapInteractionDelegate tapAction;
    public event InteractionDelegate completeAction;
    public event InteractionDelegate beginAction_forHold;

    public float createdAt;
    public int btnPress;
    public Interactable target;
    public InventoryCell hotbarItem;
    /// <summary>
    /// Seconds after targetReachedAt before CanComplete allows completion; set through SetDelay.
    /// </summary>
    public float actionTime;
    /// <summary>
    /// Seconds after targetReachedAt, not after completion, before CanEnd allows ending; set
    /// through SetEndDelay.
    /// </summary>
    public float endTime;
    public float targetReachedAt;

    public bool interactionComplete;
    public bool atTarget;
    public string animationTag;
    public string animationTagForLoop;

    public AudioSequence audioSequence;

    public bool useTool;

    public bool holdWasCancelled;

    /// <summary>
    /// Chooses the tap-counting path in TryToTriggerActionMethod instead of a single completeAction
    /// call.
    /// </summary>
    public bool repeatAction;

    public float energyCost;

    bool doneBeginAction;

    public enum StandRequirement
    {
        none,
        specifyDistance,
        range
    }

    public enum ButtonPress
    {
        primary,
        secondary,
        tertiary
    }
    
    //tapAction is called when the action gets "hit"
    //completeAction is called when timesTapped = tapRequirement
    public PlayerInteraction(Interactable tg, InventoryCell tl, int b)
    {
        target = tg;
        hotbarItem = tl;
        btnPress = b;
        createdAt = Time.time;
        
    }

    public void Begin()
    {
        if (target != null)
        {
            Player.instance.SetNonInteractionLookAt(target.transform.position);
        }

        


        // Arrival is marked here, so the CanComplete and CanEnd timers start when Begin is called.
        atTarget = true;
        targetReachedAt = Time.time;
        AnimateAction();

        if (audioSequence != null)
        {
            AudioManager.I().PlaySequence(audioSequence);
        }
    }

    public void DetermineAction()
    {
        if (target != null && target.interactor != null && target.interactor is IInteractable)
        {
           ((IInteractable)target.interactor).DetermineAction(this);
        }

        // When the target's interactor supplied an action, the hotbar item is not asked; the item
        // is consulted only as a fallback.
        if (completeAction != null)
        {
            return;
        }

        if (hotbarItem != null && !hotbarItem.IsEmpty())
        {
            hotbarItem.template.DetermineAction(this);
        }


    }

    public void SetMeterValues(UI_LinearMeter meter)
    {
        IRepeatActionHelper rep = GetRepeatActionHelper();

        if (rep != null)
        {
            // The fill is smoothed taps over the requirement, so 2 of 4 shows 0.5. The white
            // overlay is the gap between the counted and smoothed taps.
            float sec = rep.timesTapped_lerp / ((rep.tapRequirement) * 1f);
            meter.SetValues(sec, 1);
            meter.overlayWhite = (rep.timesTapped - rep.timesTapped_lerp);
        }
        else
        {
            meter.SetValues(0, 1);
            meter.overlayWhite = 0;
        }
    }

    public string GetActionString(bool pretty = true)
    {
        if (completeAction == null)
        {
            return "null";
        }

        // The name comes from the delegate's method, which for several subscribers is the last one
        // added.
        string str = pretty ? JobLibrary.Get().MethodStringToPrettyString(completeAction.Method.Name) : completeAction.Method.Name;

        if (pretty)
        {
            InventoryCell cell = InventoryManager.I().SelectedHotbarItem();
            string cellName = (cell == null || cell.IsEmpty()) ? "" : cell.template.DisplayName(false);

            // [HOTBAR] is filled from the currently selected hotbar cell, which may differ from
            // this interaction's hotbarItem.
            str = str.Replace("[HOTBAR]", cellName);
        }

        return str;
    }

    public string GetEnergyString()
    {
        return JobLibrary.Get().GetEnergyString(energyCost);
    }

    public bool EnoughEnergy()
    {
        // Also clamps negative energy back to 0 as a side effect before comparing, so a zero cost
        // always passes.
        if (InventoryManager.I().currentPlayerEnergy < 0)
        {
            InventoryManager.I().currentPlayerEnergy = 0;
        }

        return InventoryManager.I().currentPlayerEnergy >= energyCost;
    }

    void AnimateAction()
    {
        if (completeAction != null)
        {
            // Without enough energy the player plays a refusal clip and says a thought line
            // instead of the action animation.
            if (!EnoughEnergy())
            {
                Player.instance.PA().PlayClip("pleaseNo");
                DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I need a nap...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
            }
            else if (animationTag == "plant")
            {
                Player.instance.Plant();
            }
            else
            {
                PlayerAnimator anim = Player.instance.PA();

                if (anim != null)
                {
                    IRepeatActionHelper rep = GetRepeatActionHelper();

                    // During the repeat cooldown the clip is not restarted, so rapid taps do not
                    // keep retriggering the animation.
                    if (rep == null || !IsRepeatOnCoolDown(rep))
                    {
                        anim.PerformAnimationForInteraction(animationTag, target == null ? null : target.gameObject, useTool);
                    }
                }
            }
        }
    }

    public float GetStandDistance()
    {
        // Exact type matches only, so subclasses of these types get the default distance of 1.
        // This requires a non-null target with an interactor.
        if(target.interactor.GetType() == typeof(PurchaseableItem))
        {
            return 1.5f;
        }
        else if(target.interactor.GetType() == typeof(WaterHose))
        {
            return .8f;
        }

        return 1;
    }

    public NumberLibrary.MinMax GetStandDistances()
    {
        IStandHelper stand = target.interactor as IStandHelper;
        if(stand != null)
        {
            return stand.GetStandDistance();
        }
        else if(target.interactor.GetType() == typeof(TileInteractor))
        {
            return NumberLibrary.Get().tillDistance;
        }
        else
        {
            return new NumberLibrary.MinMax(1, 1);
        }
    }

    /// <summary>
    /// Checks are ordered: no action, then a placeable item, then the interactor's own
    /// IStandHelper, then the per-type list. Any other targeted interactor needs a specified
    /// distance, and no target at all needs nothing.
    /// </summary>
    public StandRequirement GetStandRequirement()
    {
        if (completeAction == null)
        {
            return StandRequirement.none;
        }
        else if (hotbarItem != null && hotbarItem.IsPlaceable())
        {
            return StandRequirement.none;
        }
        else if (target != null)
        {
            IStandHelper stand = target.interactor as IStandHelper;
            if (stand != null)
            {
                return stand.GetStandRequirement();
            }

            else if (target.interactor.GetType() == typeof(HomeBuddy))
            {
                return StandRequirement.none;
            }
            else if (target.interactor.GetType() == typeof(NPCController))
            {
                return StandRequirement.none;
            }
            else if (target.interactor.GetType() == typeof(SleeperBed))
            {
                return StandRequirement.none;
            }
            else if (target.interactor.GetType() == typeof(DoorToScene))
            {
                return StandRequirement.none;
            }
            else if (target.interactor.GetType() == typeof(Gotsapon))
            {
                return StandRequirement.none;
            }
            else if (target.interactor.GetType() == typeof(TileInteractor))
            {
                // Tiles are told apart by the action's method name, so only "Harvest" uses a fixed
                // distance and every other tile action uses a range.
                if (completeAction.Method.Name == "Harvest")
                {
                    return StandRequirement.specifyDistance;
                }
                return StandRequirement.range;
            }
            else if (target.interactor.GetType() == typeof(TreabieShrine))
            {
                return StandRequirement.none;
            }

            return StandRequirement.specifyDistance;
        }

        return StandRequirement.none;
    }

    public void PlayAudioIfSuccess()
    {
        if (completeAction != null)
        {
            AudioManager.I().PlayClick();
        }
    }

    public Transform GetTarget()
    {
        if (target.interactor.GetType() == typeof(TreabieShrine))
        {
            // Shrines are approached at their "standHook" child instead of their own position.
            return target.transform.Find("standHook");
        }

        return target.transform;
    }

    #region HundredLines
    public void SetDelay(float amt)
    {
        actionTime = amt;
    }
    public void SetEndDelay(float amt)
    {
        endTime = amt;
    }

    public void NoAction()
    {
        completeAction = null;
    }
    #endregion
    #region Doing Action

    public bool CanComplete()
    {
        if (!atTarget)
        {
            return false;
        }
        else if (interactionComplete)
        {
            return false;
        }
        else if (Time.time < targetReachedAt + actionTime)
        {
            return false;
        }

        return true;
    }
    public bool CanEnd()
    {
        if (!atTarget)
        {
            return false;
        }
        else if (!interactionComplete)
        {
            return false;
        }
        else if (Time.time < targetReachedAt + endTime)
        {
            return false;
        }

        return true;
    }
  
    public void ConsumeEnergy()
    {
        if (!SystemToggle.Get().energyDeplete)
        {
            return;
        }

        // Can push energy below zero; the next EnoughEnergy call resets it to 0.
        InventoryManager.I().currentPlayerEnergy -= energyCost;
    }
    #endregion
    #region Repeatable
    public IRepeatActionHelper GetRepeatActionHelper()
    {
        if(target == null)
        {
            return null;
        }
        else
        {
            return target.interactor as IRepeatActionHelper;
        }
    }

    public bool IsRepeatOnCoolDown(IRepeatActionHelper r)
    {
        if (r == null)
        {
            return false;
        }

        // Taps closer than 0.33 s to the helper's last tap are refused.
        return Time.time < r.lastTap + .33f;
    }
    bool CanTap()
    {
        IRepeatActionHelper r = GetRepeatActionHelper();

        if (r == null)
        {
            return false;
        }

        if (IsRepeatOnCoolDown(r))
        {
            return false;
        }

        if (r.timesTapped >= r.tapRequirement)
        {
            return false;
        }

        return true;
    }
    #endregion

    public void Complete()
    {
        // Runs at most once per interaction, because every path through TryToTriggerActionMethod
        // leaves interactionComplete set, so each interaction delivers at most one tap.
        if (interactionComplete)
        {
            return;
        }

        Player.instance.PA().StopLoopedAction();    //cancel any idling that was happening

        if (EnoughEnergy())                         //only run if you have enough energy
        {
            TryToTriggerActionMethod();
        }
        else                                        //notice anyway that you did finish the action though
        {
            interactionComplete = true;

        }


        if (target != null)
        {
            // The target is notified even when the action was refused for lack of energy.
            target.ObjectChanged();
        }
    }

    public void TryToTriggerActionMethod()
    {
        if (!repeatAction)
        {
            if (completeAction != null)
            {
                // Energy is spent and the flag is set before invoking, so an action that throws is
                // still marked complete and paid for. On an exception it returns before the quest
                // HUD refresh.
                ConsumeEnergy();
                interactionComplete = true;

                try
                {
                    completeAction.Invoke(this);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    if (Player.instance != null)
                    {
                        Player.instance.NullInteraction();
                    }
                    return;
                }
            }
        }
        else
        {
            if (tapAction != null)
            {
                if (CanTap())
                {
                    IRepeatActionHelper r = GetRepeatActionHelper();

                    // Worked out before incrementing; with a requirement of 3, the tap made when
                    // timesTapped is 2 is the final one.
                    bool finalTap = (r.timesTapped == GetRepeatActionHelper().tapRequirement - 1);

                    r.lastTap = Time.time;
                    r.timesTapped++;
                    r.timesTapped_lerp = r.timesTapped;

                    tapAction.Invoke(this, finalTap);

                    // Repeat actions charge energy once, on the final tap only.
                    if (finalTap)
                    {
                        ConsumeEnergy();
                    }

                    if (r.timesTapped == r.tapRequirement)
                    {
                        completeAction.Invoke(this);
                    }
                }
            }
            else
            {
                IRepeatActionHelper r = GetRepeatActionHelper();
                // With no tap handler nothing is counted; the meter's smoothed value is only
                // snapped to the real count.
                r.timesTapped_lerp = r.timesTapped;
            }
        }

        interactionComplete = true;
        UI_GameHUD.TryToRefreshQuestHUD();
    }
}
