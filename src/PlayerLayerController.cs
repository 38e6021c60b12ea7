/*
 * Each frame it reads the selected hotbar item's hold pose, fades animator layers 1 (both arms)
 * and 2 (one arm) toward that pose's weights, and binds the item's hold clip into the override
 * controller shared with PlayerAnimator. With no item, or with tools disabled for animation, both
 * layers fade out and the hold slots are cleared.
 */
using UnityEngine;

public class PlayerLayerController : MonoBehaviour
{
    public Animator animator;
    public float transitionSpeed;
    public float bothArmsWeight;
    public float oneArmWeight;

    AnimationClip curclip;




    void Update()
    {
        int pose = -1;
        InventoryCell cell = null;
        if (!ToolJoint.disableToolForNow_forAnimationStuff)
        {
            cell = InventoryManager.I().SelectedHotbarItem();
        }
        if (cell != null && cell.template != null && !cell.IsEmpty())
        {
            pose = cell.template.Holdable.holdPoseIndex;
        }

        // Any pose index other than -1, 0 or 1 changes neither weights nor clip, so the previous
        // state stays.
        if (pose == -1)
        {
            SetWeights(0, 0);
            SetClip(null);
        }
        if (pose == 0)
        {
            SetWeights(1, 0);
            SetClip(cell.template.Holdable.clip);
        }
        if (pose == 1)
        {
            SetWeights(0, 1);
            SetClip(cell.template.Holdable.clip);
        }
    }

    void SetClip(AnimationClip clip)
    {
        if (curclip == clip)
        {
            return;
        }

        // The same clip goes into both hold slots, so whichever layer is weighted in plays it.
        OverrideController()["holdingWateringCan"] = clip;
        OverrideController()["humanoid_holdingTool2"] = clip;
        curclip = clip;
    }

    void SetWeights(float bothArms, float oneArm)
    {
        // Exponential easing each frame; with transitionSpeed 0 the weights never move.
        bothArmsWeight = Mathf.Lerp(bothArmsWeight, bothArms, Time.deltaTime * transitionSpeed);
        animator.SetLayerWeight(1, bothArmsWeight);

        oneArmWeight = Mathf.Lerp(oneArmWeight, oneArm, Time.deltaTime * transitionSpeed);
        animator.SetLayerWeight(2, oneArmWeight);
    }

    AnimatorOverrideController OverrideController()
    {
        return Player.instance.PA().OverrideController();
    }

    public void ActivateProp()
    {
    }

    public void CastRod()
    {
        // Triggers both the fishing rod and the pickaxe if either is found among the children.
        FishingRod script = GetComponentInChildren<FishingRod>();
        Pickaxe pickaxe = GetComponentInChildren<Pickaxe>();

        if (script != null)
        {
            script.CastOut();
        }

        if (pickaxe != null)
        {
            pickaxe.Clonk();
        }
    }
    public void Pickaxe_Hit()
    {
        Pickaxe pickaxe = GetComponentInChildren<Pickaxe>();

        if (pickaxe != null)
        {
            pickaxe.Hit();
        }
    }
}
