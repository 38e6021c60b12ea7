/*
 * Gives a placed piece of furniture its interactions, chosen by the tags of the PlaceableItem
 * passed to Init. Init must run first, because item and pwi2 are only set there and the query and
 * action methods read them. CanBeInteractedWith and GetStandRequirement answer whether the item
 * can be used and where the player stands. DetermineAction then either handles the press at once
 * or subscribes a handler such as GoIntoOobCoop, OpenProcessor or LaunchOobnet to the
 * interaction's completeAction. AnimatePrefab toggles spin, Animation and particle effects, while
 * RemoveItem and DestroySelf handle teardown.
 */
using System;
using System.Collections.Generic;
using Prime31.ZestKit;
using TileStuff;
using UnityEngine;

public class PlacedItemInteractor : MonoBehaviour, IInteractable, IStandHelper
{
    /// <summary>
    /// Template this object was placed from. It is null until Init, and NonSerialized keeps Unity's
    /// serializer from storing it.
    /// </summary>
    [System.NonSerialized] PlaceableItem item;
    /// <summary>
    /// Tile-level furniture record for this object. Container actions, the processor and surface
    /// UIs, removal and the coop entry all go through it.
    /// </summary>
    public TileObject_Furniture pwi2;
    
    /// <summary>
    /// Last state applied by AnimatePrefab, used to ignore repeated calls with the same value.
    /// </summary>
    bool animationIsPlaying = false;

    /// <summary>
    /// Child particle systems, filled by GetParticles on first use.
    /// </summary>
    ParticleSystem[] particles;

    /// <summary>
    /// Minimum and maximum are both 1; this is used when GetStandRequirement returns
    /// specifyDistance.
    /// </summary>
    public NumberLibrary.MinMax GetStandDistance()
    {
        return new NumberLibrary.MinMax(1,1);
    }

    /// <summary>
    /// Ovens need no stand position; every other item uses the fixed distance from
    /// GetStandDistance.
    /// </summary>
    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        if(item.IsTaggedAs(ItemTag.oven))
        {
            return PlayerInteraction.StandRequirement.none; 
        }

        return PlayerInteraction.StandRequirement.specifyDistance; 
    }

    public void RemoveItem_I(PlayerInteraction i)
    {
        RemoveItem();
    }

    /// <summary>
    /// Press 1 acts only on containers and hands the interaction to the furniture record. Press 0
    /// runs an else-if chain in which the first matching tag wins: an item tagged both container
    /// and processor opens as a container, and the mirror tag beats every other tag. Other btnPress
    /// values do nothing.
    /// </summary>
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 1)
        {
            if (item.IsTaggedAs(ItemTag.container))
            {
                pwi2.DetermineAction(i);
            }
        }

        else if (i.btnPress == 0)
        {
            if(item.IsTaggedAs(ItemTag.mirror))
            {
                i.completeAction += WorldItemManager.I().OpenMirror;
            }

            else if(item.IsTaggedAs(ItemTag.oobcoop))
            {
                i.completeAction += GoIntoOobCoop;
            }
            else if (item.IsTaggedAs(ItemTag.container) || item.IsTaggedAs(ItemTag.oven))
            {
                i.completeAction += WorldItemManager.I().OpenContainer;
            }

            else if (item.IsTaggedAs(ItemTag.processor))
            {
                i.completeAction += OpenProcessor;
            }

            else if (item.IsTaggedAs(ItemTag.bed))
            {
                // Beds handle the interaction themselves through SleeperBed instead of adding a
                // completeAction handler.
                GetComponent<SleeperBed>().DetermineAction(i);
            }


            else if(item.name == "oobnetComputer")
            {
                i.completeAction += LaunchOobnet;
            }

            else if(item.IsTaggedAs(ItemTag.putStuffOnMe))
            {
                i.completeAction += OpenPlacerDoodadUI;
            }
            
        }
    }

    public string[] FetchHeaders()
    {
        return new string[] { };
    }


    /// <summary>
    /// Nothing can be used while furniture placement mode is active. Otherwise the result is true
    /// only for the tags listed here, so an item with none of them is not interactable.
    /// </summary>
    public bool CanBeInteractedWith()
    {
        if (GameManager.I().currentState == GameManager.GameState.furniturePlacement)
        {
            return false;
        }

        if(item.IsTaggedAs(ItemTag.sprinkler))
        {
            return true;
        }

        if (item.IsTaggedAs(ItemTag.oven) || item.IsTaggedAs(ItemTag.oobcoop)  ||  item.IsTaggedAs(ItemTag.container) || item.IsTaggedAs(ItemTag.processor) || item.IsTaggedAs(ItemTag.bed) || item.IsTaggedAs(ItemTag.putStuffOnMe) || item.IsTaggedAs(ItemTag.mirror))
        {
            return true;
        }
        return false;
        
    }

    /// <summary>
    /// Enters cutscene state and records the coop along with the world position and Euler angles of
    /// the child named entrance. It then sets up the transition and starts loading the coop scene,
    /// where OobCoopInteriorSystem.Start reads currentCoop back. The entrance child must exist,
    /// because Find returning null would throw here.
    /// </summary>
    public void GoIntoOobCoop(PlayerInteraction playerInteraction)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        GameManager.I().currentCoop = this.pwi2;
        GameManager.I().lastCoopEnteredPositionRotation = new Vector3[]
        {
            transform.Find("entrance").position,
            transform.Find("entrance").eulerAngles
        };
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.oobcoop, 0.4f, 0.4f, SceneTransition.TravelMode.simpleWalk);
        GameManager.I().sceneTransition.doLoadFollowBabies = false;
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().BeginLoadScene();

    }

    public void OpenProcessor(PlayerInteraction i)
    {
        UI_Processor ui = UIManager.I().GetPanel<UI_Processor>();
        ui.Init(pwi2);
    }
    public void OpenPlacerDoodadUI(PlayerInteraction i)
    {
        UI_PlacerDoodad ui = UIManager.I().GetPanel<UI_PlacerDoodad>();
        ui.Init(pwi2);
    }

    public void LaunchOobnet(PlayerInteraction i)
    {
        GetComponent<Oobnet>().LaunchOobnet();
    }

    public void RemoveItem()
    {
        pwi2.Remove(true);
    }

    /// <summary>
    /// Neighbour-aware pieces end through NeighbourAware.End, so in that case this call does not
    /// destroy the GameObject itself.
    /// </summary>
    public void DestroySelf()
    {

        if (item.IsTaggedAs(ItemTag.neighbourAwareThing))
        {
            GetComponent<NeighbourAware>().End();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// For neighbour-aware pieces, neighbour links are recalculated first, then rotation is forced
    /// to 0 in both the record and the transform. Processors register with the progress meters
    /// panel. The two references are stored last.
    /// </summary>
    public void Init(TileObject_Furniture p, PlaceableItem template)
    {
        if (template.IsTaggedAs(ItemTag.neighbourAwareThing))
        {
            GetComponentInChildren<NeighbourAware>().RecalculateInclNeighbours();
            p.rot = 0;
            transform.rotation = Quaternion.identity;
        }

        if (template.IsTaggedAs(ItemTag.processor))
        {
            UIManager.I().GetPanel<UI_ProgressMeters>().MeImHere(this);
        }

        pwi2 = p;
        item = template;

    }

    public void Init_DeleteMe(TileObject_Furniture p, PlaceableItem template)
    {
        if (template.IsTaggedAs(ItemTag.neighbourAwareThing))
        {
            GetComponentInChildren<NeighbourAware>().RecalculateInclNeighbours();
            p.rot = 0;
            transform.rotation = Quaternion.identity;
        }

        if (template.IsTaggedAs(ItemTag.processor))
        {
            UIManager.I().GetPanel<UI_ProgressMeters>().MeImHere(this);
        }

        pwi2 = p;
        item = template;

    }

    /// <summary>
    /// Turns each tagged effect on when b is true and off when it is false. A call with the current
    /// state returns early, and animationIsPlaying is updated only after every effect has been
    /// switched.
    /// </summary>
    public void AnimatePrefab(bool b, PlaceableItem itm)
    {
        if (b == animationIsPlaying)
        {
            return;
        }

        if (itm.IsTaggedAs(ItemTag.animateWithSpin))
        {
            GetComponentInChildren<SpinAThing>().enabled = b;    
        }

        if (itm.IsTaggedAs(ItemTag.animateWithAnimation))
        {
            Animation an = GetComponentInChildren<Animation>();
            if(an != null)
            {
                if (b)
                {
                    if (!an.isPlaying)
                    {
                        an.Play();
                    }
                }
                else
                {
                    // RevertAnimatedPrefab starts before Stop, so the parts that were moving are
                    // tweened back toward the prefab's pose.
                    if(an.isPlaying)
                    {
                        RevertAnimatedPrefab(itm);
                    }
                    an.Stop();
                }
            }
            
        }

        if (itm.IsTaggedAs(ItemTag.animateWithParticle))
        {
            GetParticles();
            if(particles.Length != 0)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    if (b)
                    {
                        if (!particles[i].isPlaying)
                        {
                            particles[i].Play();
                        }
                    }
                    else
                    {
                        if (particles[i].isPlaying)
                        {
                            particles[i].Stop();
                        }
                    }
                }
            }
            
        }

        animationIsPlaying = b;
    }

    /// <summary>
    /// Looks up child particle systems once and reuses the cached array afterwards, so particle
    /// systems added to the hierarchy later are not included.
    /// </summary>
    public void GetParticles()
    {
        if(particles != null)
        {
            return;
        }
        particles = GetComponentsInChildren<ParticleSystem>();
    }
    /// <summary>
    /// Calls HasStuffInside on the contents when there are any, then redraws the items on this
    /// object's surface from the furniture record.
    /// </summary>
    public void RefreshSurface()
    {
        if (pwi2.contents != null)
        {
            pwi2.contents.HasStuffInside();
        }

        UI_PlacerDoodad.DrawItemsOnSurface(this.gameObject, pwi2.item, pwi2, false);
    }

    /// <summary>
    /// Only cupcakePress has a list of moving parts; for any other item the list stays empty and
    /// nothing happens. Each listed child is tweened over 0.3 seconds to the local position and
    /// scale of the same-named child in the item's prefab, so both hierarchies must contain every
    /// path.
    /// </summary>
    public void RevertAnimatedPrefab(PlaceableItem itm)
    {
        string[] toAnim = new string[0];

        if (itm.name == "cupcakePress")
        {
            toAnim = new string[] { "cupcakePress_animated", "cupcakePress_animated/polySurface155", "cupcakePress_animated/polySurface156", "cupcakePress_animated/polySurface157" };
        }

        for (int i = 0; i < toAnim.Length; i++)
        {
            transform.Find(toAnim[i]).ZKlocalPositionTo(itm.prefab.transform.Find(toAnim[i]).localPosition, 0.3f).start();
            transform.Find(toAnim[i]).ZKlocalScaleTo(itm.prefab.transform.Find(toAnim[i]).localScale, 0.3f).start();
        }
        


    }





    
}
