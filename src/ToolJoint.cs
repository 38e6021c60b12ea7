/*
 * Builds and poses the currently held item on this hand joint and plays its use effects. ShowTool
 * reads the selected item's hold properties and builds either its prefab or a mesh made from the
 * item. It parents the result here and may start a named coroutine. UseTool chooses effects from
 * the routine name that GetRoutine returns. Update re-poses the tool each frame according to its
 * properties name, but pauses while animating is set. A shared static flag lets other code
 * suppress ShowTool during animations.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;

// Manages animations and visuals relating to the equipped tool and the tools held in each hand

public class ToolJoint : MonoBehaviour
{
    public Transform otherHand;
    public Transform ground; // Used to tell the hoe to point downwards

    [NonSerialized]
    public Transform instancedTool;

    private static ToolJoint toolJoint;

    private HoldableItemProperties prop;

    string propName = "";

    public float smoothingValue;

    /// <summary>
    /// While true, ShowTool returns at once; PropJoint and Cutscene_NoTool set and clear it.
    /// </summary>
    public static bool disableToolForNow_forAnimationStuff;

    public float testWait;
    public float testWait2;

    public Vector3 targetLocalEuler;
    public Vector3 targetLocalPosition;

    public Vector3 testRot;

    bool animating;

    public static ToolJoint Get()
    {
        if(toolJoint == null)
        {
            toolJoint = FindObjectOfType<ToolJoint>();
        }

        return toolJoint;
    }

    /// <summary>
    /// Acts on the ToolJoint found under Player.instance, which need not be this component.
    /// </summary>
    public void Cutscene_NoTool(bool toggle)
    {
        disableToolForNow_forAnimationStuff = toggle;
        if(toggle==false)
        {
            Player.instance.GetComponentInChildren<ToolJoint>().ShowTool();
            return;
        }
        Player.instance.GetComponentInChildren<ToolJoint>().HideTool();
    }

    public void HideTool()
    {
        if(instancedTool != null) Destroy(instancedTool.gameObject);
    }

    /// <summary>
    /// True when there is nothing to display: no properties, hold type none, or a prefab hold type
    /// with no prefab assigned.
    /// </summary>
    public bool IgnoreProp(HoldableItemProperties prop)
    {
        if (prop == null) { return true; }
        if (prop.holdType == HoldableItemProperties.HoldType.none) { return true; }
        if (prop.holdType == HoldableItemProperties.HoldType.prefab && prop.prefab == null) return true;
        return false;
    }

    public void ShowTool()
    {
        if (disableToolForNow_forAnimationStuff) return;
        
        prop = InventoryManager.I().GetCurrentHoldableItemProperties();
        if(IgnoreProp(prop))
        {
            propName = "";
            HideTool();
            return;
        }

        propName = prop.t;

        if (instancedTool != null)
        {
            Destroy(instancedTool.gameObject);
        }

        targetLocalEuler = prop.defaultRot;
        targetLocalPosition = prop.defaultPos;

        if(prop.holdType == HoldableItemProperties.HoldType.prefab)
        {
            instancedTool = Instantiate(prop.prefab).transform;
        }
        else
        {
            instancedTool = HelperMonkey.MakeItemMesh(InventoryManager.I().SelectedHotbarItem().template).transform;
            // Resetting the scale to one before reading the bounds makes the measured size the
            // mesh's unscaled size.
            instancedTool.localScale = Vector3.one;
            float magnitude = instancedTool.GetComponent<MeshRenderer>().bounds.size.magnitude;
            // Normalizes by the bounds diagonal: a diagonal of 2 with meshScale 0.5 gives scale
            // 1/2 × 0.5 = 0.25, so the diagonal becomes 0.5.
            instancedTool.localScale = Vector3.one * (1f / (magnitude)) * prop.meshScale;
        }

        instancedTool.transform.parent = transform;
        instancedTool.transform.localEulerAngles = prop.defaultRot;
        instancedTool.transform.localPosition = prop.defaultPos;

        if(prop.holdType == HoldableItemProperties.HoldType.prefab)
        {
            // Assigning parent keeps world scale and changes local scale, so the prefab's own
            // local scale is restored relative to the joint.
            instancedTool.localScale = prop.prefab.transform.localScale;
        }

        if(prop.showToolRoutine != "")
        {
            // Starts a coroutine on this component by method name, so the string must match a
            // method here.
            StartCoroutine(prop.showToolRoutine);
        }
    }

    private void Start() {
        ShowTool();
    }

    /// <summary>
    /// An empty slot gives "". A watering can picks its routine by level: 10 or more gives
    /// "WateringCan", 9 gives "WateringCanFail". Any other item uses its properties' routineName.
    /// </summary>
    string GetRoutine()
    {
        InventoryCell item = InventoryManager.I().SelectedHotbarItem();
        if (item.IsEmpty()) return "";
        if (item.ItemTagged(ItemTag.wateringCan))
        {
            if (InventoryManager.I().GetWateringCanLevel() >= 10) return "WateringCan";
            else return "WateringCanFail";
        }
        return InventoryManager.I().GetCurrentHoldableItemProperties().routineName;
    }

    /// <summary>
    /// Applies the values only when no tool exists or its system is idle, so a spray already
    /// playing keeps its settings.
    /// </summary>
    public void OverrideParticleProperties(float amount, float duration, float delay)
    {
        if (instancedTool == null) return;
        var particleSystem = instancedTool.GetComponentInChildren<ParticleSystem>();
        if (particleSystem.isPlaying) return;
        var emission = particleSystem.emission;
        emission.rateOverTime = amount;
        var main = particleSystem.main;
        main.duration = duration;
        main.startDelay = delay;
    }

    /// <summary>
    /// Does nothing when there are no properties or the routine is empty. Names other than the
    /// three below start no effect.
    /// </summary>
    public void UseTool(GameObject target)
    {
        var prop = InventoryManager.I().GetCurrentHoldableItemProperties();
        if (prop == null) return;

        string routine = GetRoutine();
        if (routine != "")
        {
            if(routine=="UseHoe")
            {
                // Spawns the hoe's effect at the target with the prefab's own rotation and no
                // delay, then plays the held tool's "spray" child if a tool is shown.
                StartCoroutine(SpawnParticle(prop.particleEffect, target.transform.position, prop.particleEffect.transform.rotation, 0));
                if(instancedTool!=null)
                instancedTool.transform.Find("spray").GetComponent<ParticleSystem>().Play();
            }
            if(routine=="WateringCan")
            {
                OverrideParticleProperties(JobLibrary.WCP().particleAmount, JobLibrary.WCP().particleDuration, JobLibrary.WCP().particleDelay);
                instancedTool.transform.Find("spray").GetComponent<ParticleSystem>().Play();
            }
            if(routine=="WateringCanFail")
            {
                instancedTool.transform.Find("justDrizzle").GetComponent<ParticleSystem>().Play();
                StartCoroutine(RotateWateringCan(instancedTool.transform));
            }
        }
    }

    /// <summary>
    /// Sets animating so Update stops re-posing the can. It tilts the can by the configured
    /// rotation over 0.5 s, holds until 1 s has passed, then returns it over another 0.5 s.
    /// </summary>
    IEnumerator RotateWateringCan(Transform wateringCan)
    {
        if(wateringCan!=null)
        {
            animating = true;
            Quaternion originalRot = wateringCan.localRotation;
            Quaternion newRot = originalRot * Quaternion.Euler(GraphicsLibrary.Get().testRotForWC); //Add this to original because returning to original makes more sense.
            wateringCan.ZKlocalRotationTo(newRot, 0.5f).start();
            yield return new WaitForSeconds(1f);
            wateringCan.ZKlocalRotationTo(originalRot, 0.5f).start();
            yield return new WaitForSeconds(1f);
            animating = false;
        }
    }

    /// <summary>
    /// Spawns the prefab at the hook's pose after the delay and parents it to the hook so it
    /// follows.
    /// </summary>
    IEnumerator SpawnParticle(GameObject prefab, Transform hook, float delay)
    {
        yield return new WaitForSeconds(delay);
        var obj = Instantiate(prefab, hook.position, hook.rotation);
        obj.transform.parent = hook;
    }

    IEnumerator SpawnParticle(GameObject prefab, Vector3 position, Quaternion rotation, float delay)
    {
        yield return new WaitForSeconds(delay);
        var obj = Instantiate(prefab, position, rotation);
    }

    void Update()
    {
        if (animating) return;
        if (!instancedTool) return;
        if (!otherHand) return;

        // "hoe" points the tool at the other hand each frame.
        if (propName == "hoe")
        {
            instancedTool.transform.LookAt(otherHand);
        }
        if (propName == "lookUp")
        {
            // LookAt with Vector3.up turns toward the world point (0,1,0), and testRot is applied
            // on top.
            instancedTool.transform.LookAt(Vector3.up);
            instancedTool.rotation *= Quaternion.Euler(testRot);
            // Places the tool midway between the joint and the other hand: joint (0,1,0) and hand
            // (0.4,1,0) give (0.2,1,0), plus holdPoseOffset.
            instancedTool.position = Vector3.Lerp(transform.position, otherHand.position, 0.5f);
            instancedTool.position += prop.holdPoseOffset;
        }
        if (propName == "lookUp2")
        {
            instancedTool.transform.LookAt(Vector3.up);
            instancedTool.rotation *= Quaternion.Euler(testRot);
        }
        if(propName == "matchRot")
        {
            // "matchRot" copies the player's world rotation, ignoring the hand's.
            instancedTool.transform.rotation = Player.instance.transform.rotation;
        }
    }
}
