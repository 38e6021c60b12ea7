using UnityEngine;

/// <summary>
/// Held pickaxe; Hit is called from an animation event and does the effects, item drop and energy
/// cost of one swing.
/// </summary>
public class Pickaxe : MonoBehaviour
{
    public AudioSequence swooshAudio;
    public GameObject splash;
    public GameObject dangle;
    public AudioSequence rockA;
    public const int energyCost = 5;
    public GameObject groundPuff_forMine;
    public GameObject groundPuff_forMine2;

    void Start()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().fishingRodPickupSound);
    }

    public void Clonk()
    {
        AudioManager.I().PlaySequence(swooshAudio);
    }

    void OnDestroy()
    {
    }

    public float spacing = 20f;

    public void SplodeItems()
    {
        //spawn items
        int q;
        CollectableItem item = GetSpawn(out q);
        float[] dgs = new float[q];
        // Fans q drops evenly around 90 degrees: q=3 and spacing 20 give 70, 90 and 110.
        float chunkOffset = ((q - 1) * 0.5f) * spacing;
        for (int i = 0; i < q; i++)
        {
            dgs[i] = (i * spacing);
            dgs[i] += 90f - chunkOffset;
        }
        PickupSpawner.I().degreesOverride = dgs;
        // Drops use the interactor's static instance, so a Pickaxe_Interactor must be in the
        // scene.
        PickupSpawner.I().ItemExplosion_New(item, q, Pickaxe_Interactor.instance.dropPosition.position, 1f, GameManager.I().WhatSceneAreWeIn(), false, 3f);
    }

    CollectableItem GetSpawn(out int quantity)
    {
        var item = RandomizationHelperLibrary.Get().resources_nurnyMine.GetObjectHolder();

        // Picks 1, 2, 5 or 10 with equal odds, capped at the holder's quantity.
        quantity = new int[] { 1, 2, 5, 10 }[Random.Range(0, 4)];
        quantity = Mathf.Clamp(quantity, 0, item.quantity);

        return item.obj as CollectableItem;
    }

    //happens as the result of the animation event
    //the animation should already be finished at this point, but there are safer ways of doing this
    public void Hit()
    {
        SplodeItems();
        //log the action
        Stats.Statistics.I().LogAction(Stats.ActionType.mine);
        // Each swing moves game time forward by 10.
        GameManager.I().FastTickForward(10);
        //deduct the energy
        InventoryManager.I().currentPlayerEnergy -= energyCost;
        //play sound effect and such
        SmashRockSoundAndEffects(Pickaxe_Interactor.instance.particlePosition);
    }

    public void SmashRockSoundAndEffects(Transform tr)
    {
        //spawn the ground puff
        Instantiate(groundPuff_forMine, tr.position, tr.rotation);
        Instantiate(groundPuff_forMine2, tr.position, tr.rotation);
        //playyyyy sound
        AudioManager.I().PlaySequence(AudioLibrary.Get().repeatActionSound);
        AudioManager.I().PlaySequence(rockA);
    }
}
