/*
 * Attaches one SceneInfo.GrowthHook data record to a scene object.
 */
using UnityEngine;

public class GrowthHook : MonoBehaviour
{
    public SceneInfo.GrowthHook data;
}
