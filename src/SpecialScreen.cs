/*
 * Highlights an object after a 0.3 second delay. It saves the current camera setting, switches the
 * camera to specialZoom and moves the object's mesh renderers to the special layer. Return moves
 * them back to Default and restores the saved setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SpecialScreen : MonoBehaviour
{
    GameObject obj;
    CameraSetting oldState;
    public void Doob(GameObject o)
    {
        obj = o;
        StartCoroutine(Doob2());
    }

    public IEnumerator Doob2()
    {
        yield return new WaitForSeconds(.3f);

        oldState = CameraLerp.instance.cameraSetting;
        CameraLerp.instance.SwitchState("specialZoom");
        MoveToLayer(obj, "special");
    }

    public void MoveToLayer(GameObject obj, string layer)
    {
        MeshRenderer[] r = obj.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < r.Length; i++)
        {
            r[i].gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }



    public void Return()
    {


        MoveToLayer(obj, "Default");
        CameraLerp.instance.SwitchState(oldState);
    }

}
