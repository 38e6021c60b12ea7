/*
 * Switches the shared camera to a set camera setting whenever the linked trigger fires.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
    public GenericTrigger trigger;
    public CameraSetting cs;

    void Start()
    {
        trigger.triggerAction += Trigger;
    }

    void Trigger()
    {
        CameraLerp.instance.SwitchState(cs);
    }
}
