/*
 * A modal panel whose background image can be tinted with a random or a given colour. When the
 * panel starts closing, each particle system is detached and handed to NewAutoDestroy with a
 * one-second delay. A static instance lets callers close the panel if it exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_GenericModal : UI_Panel, IRecordInstance
{
    public Color[] randomizedColors;
    public Image modalImage;
    public ParticleSystem[] particles;

    public void RecordInstance()
    {
        instance = this;
    }

    public static UI_GenericModal instance;

    public void RandomizeColor()
    {
        // The int overload of Range excludes its maximum, so the index always falls inside the
        // array.
        SetColor(randomizedColors[
            UnityEngine.Random.Range(0, randomizedColors.Length)]);
    }

    public void SetColor(Color col)
    {
        if (modalImage == null) { return; }
        modalImage.color = col;
    }

    public static void CloseIfInstanced() {
        // The closing check keeps BeginClose from running twice.
        if ( (bool)instance && !instance.closing)
        {
            instance.BeginClose();
        }
    }

    public override void OnPanelIsClosing()
    {
        ReleaseParticles();
    }

    private void ReleaseParticles()
    {
        foreach (var item in particles)
        {
            // Unparented so the particles are no longer in the panel's hierarchy.
            item.transform.parent = null;
            NewAutoDestroy.Particles(item, 1f);
        }
    }

}
