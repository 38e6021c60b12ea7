/*
 * Lets the player shake a fruit tree for its stored fruit. Go finds this tree's record by id in
 * the region log and hides fruit meshes beyond its count. While fruit remains, the first button
 * press sets up a repeated tap action with an energy cost. Each tap spawns poof and leaf effects,
 * plays sounds and briefly shakes the foliage through a NewNewTest component. After the final tap
 * and InputController's wait, every fruit drops as a pickup one at a time, the count is cleared
 * and the harvest is logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FruitTree : MonoBehaviour,IInteractable, IStandHelper, IRepeatActionHelper
{
    public int id = -1;
    public WorldItemManager.CropTag cropTag;
    RegionLog.FruitTreeData fruitTreeData;
    public int timesTapped { get; set; }
    public int tapRequirement { get; set; }
    public float lastTap { get; set; }
    public float timesTapped_lerp { get; set; }
    /// <summary>
    /// Target shake amplitude; Update eases the foliage toward it, and ShakeTree_Routine holds it
    /// at 1 for half a second.
    /// </summary>
    float targetNNTShake = 0;

    public NumberLibrary.MinMax GetStandDistance()
    {
        return new NumberLibrary.MinMax(0,2);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.range;
    }

    public void Go(RegionLog region)
    {
        if(region == null){return;}
        
        fruitTreeData = HelperMonkey.SafeFetch<RegionLog.FruitTreeData>(id,region.fruitTrees);
        if(fruitTreeData == null){return;}
        RenderFruits(fruitTreeData.fruits);
    }

    /// <summary>
    /// Treats the foliage children as fruit slots and hides those from index num onward; with 5
    /// children and num 2, children 2, 3 and 4 are hidden. Lower slots are never reactivated here.
    /// </summary>
    public void RenderFruits(int num)
    {
        Transform fol = transform.Find("foliage");
        for(int i = 0;i < fol.childCount;i++)
        {
            if(i >= num){
                fol.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if(!SystemToggle.Get().pickupStuff){return;}

        // No action is offered without loaded data or with no fruit left, so an emptied tree
        // cannot be shaken again.
        if(fruitTreeData == null || fruitTreeData.fruits <= 0){return;}
        if(i.btnPress == 0)
        {
            i.repeatAction = true;
            i.energyCost = JobLibrary.Get().energyCost_shakeTree;
            i.completeAction += ShakeTree;
            i.tapAction += ShakeTree_Tap;
            tapRequirement = 4;
            i.animationTag = PlayerAnimationLibrary.Get().fruityGet;
        }
    }

    public void ShakeTree_Tap(PlayerInteraction i,bool finalTap)
    {
        Transform foliage = transform.Find("foliage");

        var finalPoof = Instantiate(GraphicsLibrary.Get().getPoof2,foliage.position + Vector3.up , Quaternion.identity ).transform;
        var v = Instantiate(GraphicsLibrary.Get().treeLeaves ,foliage.position + Vector3.up , Quaternion.identity).transform;

        AudioManager.I().PlaySequence(
            finalTap ? AudioLibrary.Get().treeShakeB : AudioLibrary.Get().treeShakeA
        );

        AudioManager.I().PlaySequence(AudioLibrary.Get().repeatActionSound);

        // Leaf particles stay black for crop tags other than crumberry and quib.
        Color col = Color.black;
        switch (fruitTreeData.cropTag)
        {
            case WorldItemManager.CropTag.crumberry:
                col = GraphicsLibrary.Get().testColor3;
                break;
            case WorldItemManager.CropTag.quib:
                col = GraphicsLibrary.Get().testColor2;
                break;
        }

        GraphicsLibrary.RecolourParticles(v,col);

        StartCoroutine(ShakeTree_Routine(i));
        
        if(finalTap)
        {
            InputController.I().FinalTapWait(ShakeTree_FinalTap,this);
        }
    }

    public void ShakeTree_FinalTap()
    {
        StartCoroutine(SpitFruits_Routine());
    }

    IEnumerator SpitFruits_Routine()
    {
        // The stored count is zeroed first, so DetermineAction refuses new shakes while the drops
        // are still running.
        int fruitsRemaining = fruitTreeData.fruits;
        fruitTreeData.fruits = 0;
        int total = fruitsRemaining;
        HarvestedItem itm = FullItemLibrary.Get().GetCropItem(fruitTreeData.cropTag);
        for(int i = 0;i < total;i++)
        {
            // The pre-decrement hides the slot about to drop and spawns the pickup at that same
            // child; with 3 fruits, children 2, 1 and 0 are used in turn, 0.12 seconds apart.
            RenderFruits(--fruitsRemaining);
            PickupSpawner.CreatePickup(
                itm,
                transform.Find("foliage").GetChild(fruitsRemaining).position,
                Quaternion.identity,
                0.9f,
                true,
                false
            );
            yield return new WaitForSeconds(0.12f);
        }

        Stats.Statistics.I().LogForageable_CurRegion(
            total,itm
        );
    }

    IEnumerator ShakeTree_Routine(PlayerInteraction i)
    {
        targetNNTShake = 1;
        yield return new WaitForSeconds(0.5f);
        targetNNTShake = 0;
    }

    void Update()
    {
        NNT().amplitude = Mathf.Lerp(NNT().amplitude,targetNNTShake,Time.deltaTime * 4);
        RepeatActionLerpHelper.Lerp(this);
    }

    NewNewTest nnt;
    /// <summary>
    /// Adds the shake component to the foliage on first use and returns the cached one afterwards.
    /// </summary>
    NewNewTest NNT()
    { 
        if(nnt != null){return nnt;}
        nnt = transform.Find("foliage").gameObject.AddComponent<NewNewTest>();
        nnt.ySpeed = 20;
        nnt.zMultiplier = 4;
        nnt.z = true;
        return nnt;
    }

    public void ShakeTree(PlayerInteraction i)
    {
        
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[]{

        };
    }
}
