/*
 * Keeps a global fog's height at the player's y plus offset every frame. On console builds it
 * turns fog off entirely in Awake, and Update does nothing.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;


public class NullwhereFogController : MonoBehaviour
{
    public GlobalFog fog;

    public float offset;


    bool xboxBuild;
    void Awake()
    {
        if (DeveloperSettings.Get().IsConsole())
        {
            xboxBuild = true;
            RenderSettings.fog = false;
            fog.enabled = false;
            return;
        }
        fog.height = CamPos() + offset;

    }

    void Update()
    {
        if (xboxBuild) return;
        fog.height = CamPos() + offset;
    }

    float CamPos()
    {
        if (Player.instance != null)
        {
            return Player.instance.transform.position.y;
        }
        // With no player, the fog height is just the offset.
        return 0;
    }
}
