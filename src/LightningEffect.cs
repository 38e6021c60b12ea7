/*
 * Flickers a light as lightning. A coroutine loops forever, waiting a random interval and then
 * firing a burst of flashes; each flash sets the target intensity to onIntensity for one flash
 * duration. Every frame the target decays toward zero at downSpeed, and the light's intensity
 * follows the target at matchSpeed.
 */
using UnityEngine;
using System.Collections;

public class LightningEffect : MonoBehaviour
{
    public Light light;
    float targetIntensity;

    public NumberLibrary.MinMax timeBetweenFlashes;
    public NumberLibrary.MinMax flashDuration;
    public NumberLibrary.MinMaxInt numberOfFlashes;

    public float matchSpeed;
    public float downSpeed;

    public float onIntensity;

    void Start()
    {
        StartCoroutine(LightningRoutine());
    }

    IEnumerator LightningRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeBetweenFlashes.Get());

            yield return StartCoroutine(LightningFlash());
        }
    }

    IEnumerator LightningFlash()
    {
        for(int i = 0;i<numberOfFlashes.Get();i++)
        {
            targetIntensity = onIntensity;
            yield return new WaitForSeconds(flashDuration.Get());
        }
    }

    void Update()
    {
        targetIntensity = Mathf.Lerp(targetIntensity, 0, Time.deltaTime * downSpeed);
        light.intensity = Mathf.Lerp(light.intensity, targetIntensity, Time.deltaTime * matchSpeed);
    }
}
