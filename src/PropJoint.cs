/*
 * Shows a given mesh on this joint for a set time while hiding the held tool. RenderThis first
 * undoes the previous display: it reveals the last interaction's target and destroys the old mesh.
 * It then spawns a poof effect, builds and parents the new mesh, and restarts the timers. While
 * DestroyIn runs, it holds ToolJoint's static disable flag, so ShowTool does nothing until the
 * timer clears the flag and shows the tool again.
 */
using System.Collections;
using UnityEngine;

public class PropJoint : MonoBehaviour
{
    public Transform rightHand;
    public Transform leftHand;

    GameObject rendered;
    PlayerInteraction i;

    static PropJoint propJoint;

    /// <summary>
    /// Lazily finds the first PropJoint in the scene and caches it in the static field.
    /// </summary>
    public static PropJoint Get()
    {
        if (propJoint == null)
        {
            propJoint = FindObjectOfType<PropJoint>();
        }

        return propJoint;
    }

    public void RenderThis(Mesh mesh, float destroyTime, float scale, bool hideInteractableInWorld)
    {
        var interaction = Player.instance.Interaction();
        // Reveals the target stored by an earlier call before replacing it, so a target hidden by
        // an interrupted routine is not left hidden.
        if(i != null)
        {
            i.target.PropAnimation_Reveal();
            i = null;
        }

        if (rendered != null)
        {
            Destroy(rendered);
            rendered = null;
        }
        i = interaction;
        Instantiate(GraphicsLibrary.Get().getPoof, transform.position, Quaternion.identity);

        rendered = HelperMonkey.MakeMesh(mesh);
        rendered.transform.localScale = Vector3.one * scale;
        rendered.gameObject.name = "RENDERED BY PROP JOINT";
        // Passing false keeps the local values just set, so the mesh sits at the joint's origin
        // with the requested scale.
        rendered.transform.SetParent(transform, false);

        // Cancels earlier timers; otherwise an old DestroyIn would destroy this new mesh early and
        // show the tool again.
        StopAllCoroutines();

        StartCoroutine(DestroyIn(destroyTime));
        if (hideInteractableInWorld)
        {
            StartCoroutine(HideInteractableInWorld_Routine(destroyTime));
        }
    }

    IEnumerator DestroyIn(float t)
    {
        ToolJoint.disableToolForNow_forAnimationStuff = true;
        ToolJoint.Get().HideTool();
        yield return new WaitForSeconds(t);
        Destroy(rendered);
        ToolJoint.disableToolForNow_forAnimationStuff = false;
        ToolJoint.Get().ShowTool();
    }

    IEnumerator HideInteractableInWorld_Routine(float time)
    {
        i.target.PropAnimation_Hide();
        yield return new WaitForSeconds(time);
        i.target.PropAnimation_Reveal();
    }
}
