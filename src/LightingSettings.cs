/*
 * A Unity asset that groups one lighting setup: light, ambient gradient, fog, colour correction
 * ramp, skybox values for outdoors and interiors, player light, swatch saturation and blossom,
 * star and snow factors.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "OC/Lighting")]
public class LightingSettings : ScriptableObject
{
    public Color lightColor;
    public float lightIntensity;
    public Color ambientSkyColor;
    public Color ambientEquatorColor;
    public Color ambientGroundColor;
    public Texture2D correctionRamp;
    public Color fogColor;

    public Color skyBoxTint;
    public float skyBoxExposure;

    public Color skyboxTint_interior;
    public float skyboxExposure_interior;

    public float playerLightIntensity;


    public float swatchSaturation = 1;

    public float blossom;

    public float stars;

    public float snowyFactor;
}
