/*
 * Links a placed tile object to the tile record that TileManager finds or creates for its position
 * in the current scene. It forwards interaction, progress and headers to that record and draws the
 * record's state. Rendering compares the record against a cached Farm_RenderedState: each Render_
 * method builds or removes visuals only when its part differs, then updates the cache and reports
 * whether anything changed. Any change refreshes the Interactable's renderer with the current crop
 * material. SceneLoaded_Initialize must run before Render, because it creates both the cache and
 * the tile link.
 */
using UnityEngine;
using Prime31.ZestKit;

public class TileInteractor : MonoBehaviour, IInteractable, ICustomGameBehaviour, IRepeatActionHelper, IProgressShow
{
    TileStuff.TileData thisTile;


    [System.Serializable]
    class Farm_RenderedState {

        public bool tilled;
        public bool wet;
        public bool weedy;

        public int cropGrowthIndex = -1;
        public int aliveState;

        //for comparison purposes
        public Material mat;
        public Mesh msh;
    }

    /// <summary>
    /// The values double as indexes into the particle instance array and into FarmingLibrary's crop
    /// particle prefabs, so their order lines up with those prefabs.
    /// </summary>
    public enum ParticleTag
    {
        notApplicable, weedy, ready, wilted, lv10_fert, frozen, warmed
    }

    Farm_RenderedState renderedState;

    public bool dodebug;

    public int furniture_wallTile = -1;

    //============= PROCEDURAL ===========
    NeighbourAware tileObject;
    MeshFilter cropMesh;
    MeshRenderer cropRenderer;
    GameObject weedMesh;
    ParticleSystem[] cropParticles;

    //============= REPEAT ACTION ===========
    public int timesTapped { get; set; }
    public int tapRequirement { get; set; }
    public float lastTap { get; set; }
    public float timesTapped_lerp { get; set; }



    public void DetermineAction(PlayerInteraction i) {
        thisTile.DetermineAction(i);
    }

    public bool CanBeInteractedWith() {
        // Tiles only count as interactable in precision mode.
        if (InputController.I().inPrecisionMode) {
            return true;
        }
        else {
            return false;
        }
    }

    public TileStuff.TileData GetTile() {
        return thisTile;
    }

    public float GetProgress() {
        return thisTile.GetProgress();
    }

    public string[] FetchHeaders() {
        return thisTile.FetchHeaders();
    }

    //============= GAME ============
    public void SceneLoaded_Initialize() {
        renderedState = new Farm_RenderedState();

        var scene = GameManager.I().WhatSceneAreWeIn();
        thisTile = TileStuff.TileManager.I().FindOrCreateTile(scene, transform.position);
        // The record keeps a back-reference to this object, set before the first Render.
        thisTile.tileInWorld = this;
        thisTile.furniture_wallTile = furniture_wallTile;

        Render();
    }

    public void DebugGUI() {
        if (thisTile == null) {
            return;
        }

        GUILayout.Box("index of tile:" + TileStuff.TileManager.I().IndexOfTile(thisTile).ToString());
        GUILayout.Box("index of farm data:" + TileStuff.TileManager.I().IndexOfFarmData(thisTile.status == TileStuff.TileStatus.farm ? thisTile.FarmData() : null).ToString());

        GUILayout.Box(this.gameObject.name);
        GUILayout.Box(JsonUtility.ToJson(thisTile, true));
        if (thisTile.status == TileStuff.TileStatus.farm) {
            GUILayout.Box(JsonUtility.ToJson(thisTile.FarmData(), true));

        }
    }

    #region NEW Procedural

    public void Render() {
        bool renderNecessary = false;

        // Farm visuals apply only to farm tiles, but weeds are checked on every tile.
        if (thisTile.status == TileStuff.TileStatus.farm) {
            if (RenderFarm(thisTile.FarmData())) {

                renderNecessary = true;

            }
        }
        if (RenderGeneric()) {
            renderNecessary = true;

        }


        if (renderNecessary) {
            if (dodebug) {
                Debug.Log("<color=green>changedddd</color>");
            }
            // The material passed is the last crop material drawn. cropRenderer is still unset if
            // no crop has ever been shown.
            ForceInteractableRendererChange(renderedState.mat, cropRenderer);
        }


    }

    public bool RenderFarm(TileStuff.TileObject_Farm fd) {
        bool changed = false;

        // Tilled runs before wet because the wet layer is added to the tile object that tilling
        // creates.
        if (Render_Tilled(fd.tilled)) {
            changed = true;
        }
        if (Render_Wet(fd.IsWet())) {
            changed = true;
        }

        if (Render_Crop(fd)) {
            changed = true;
        }


        // Particles are re-evaluated on every farm render, whether or not anything else changed.
        ParticleEffects();

        return changed;
    }

    public bool RenderGeneric() {
        bool changed = false;
        if (Render_Weedy(thisTile.IsWeedy())) {
            changed = true;
        }

        return changed;
    }

    void Update() {
        RepeatActionLerpHelper.Lerp(this);
    }


    #region RENDER STATES

    public bool Render_Weedy(bool toggle) {
        if (renderedState.weedy == toggle) {
            return false; //no change
        }

        if (toggle == true) {
            if (weedMesh == null) {
                weedMesh = HelperMonkey.MakeMesh(FarmingLibrary.Get().RandomWeed());

                weedMesh.transform.position = transform.position;
                // Random.Range with ints excludes the max, so the weed faces one of four 90°
                // steps: 0, 90, 180 or 270.
                int vrand = Random.Range(0, 4);
                weedMesh.transform.localEulerAngles = Vector3.up * vrand * 90;

            }
        }
        if (toggle == false) {
            if (weedMesh != null) {
                Destroy(weedMesh);
            }
        }

        //save state
        renderedState.weedy = toggle;

        return true; //yes, something changed
    }

    public void ParticleEffects() {
        if (cropParticles == null || cropParticles.Length == 0) {
            // Allocates one slot per ParticleTag on first use.
            cropParticles = new ParticleSystem[7];
        }
        bool[] toggles = GetParticleToggles();
        for (int i = 0; i < toggles.Length; i++) {
            // A particle is spawned or destroyed only where its current existence disagrees with
            // the wanted toggle.
            if ((cropParticles[i] != null) != toggles[i]) {
                Quaternion rot = cropMesh != null ? cropMesh.transform.rotation : Quaternion.identity;
                if (toggles[i] == true) {
                    cropParticles[i] = Instantiate(
                        FarmingLibrary.Get().cropParticles[i],
                        cropMesh.transform.position,
                        rot).GetComponent<ParticleSystem>()
                        ;
                    //set mesh shape
                    ParticleSystem.ShapeModule shape = cropParticles[i].shape;
                    // Emission uses the crop's mesh as its shape, so the effect follows the crop's
                    // outline.
                    shape.mesh = cropMesh.sharedMesh;

                }
                else {
                    Destroy(cropParticles[i].gameObject);
                    cropParticles[i] = null;
                }
            }
        }
    }

    bool[] GetParticleToggles() {
        bool[] toggles = new bool[7];

        // Without a crop mesh every toggle stays false, so any existing particles get destroyed.
        if (cropMesh == null) {
            return toggles;
        }

        bool cropIsGrown = thisTile.FarmData().CropIsGrown();
        toggles[(int)ParticleTag.notApplicable] = false;
        toggles[(int)ParticleTag.weedy] = thisTile.IsWeedy();
        toggles[(int)ParticleTag.ready] = cropIsGrown;
        // The wilted and frozen effects are hidden while the crop is recovering.
        toggles[(int)ParticleTag.wilted] = thisTile.FarmData().cropWilted == true ? !thisTile.FarmData().Recovering() : false;
        toggles[(int)ParticleTag.lv10_fert] = false;
        toggles[(int)ParticleTag.frozen] = thisTile.FarmData().cropFrozen == true ? !thisTile.FarmData().Recovering() : false;
        // Warming only shows on snowy days, and only when beingWarmed is above -1.
        toggles[(int)ParticleTag.warmed] = thisTile.FarmData().beingWarmed > -1 && GameManager.I().todayTag == GameManager.DayTag.snowy;

        //priority
        PriorityParticle(ParticleTag.frozen, ParticleTag.wilted, toggles);
        // The priority rules run in order, each clearing the second tag when the first is set. For
        // example, with ready, frozen and weedy all true, frozen clears weedy and then ready
        // clears frozen, leaving only ready. With warmed, frozen and weedy, only warmed is left.
        PriorityParticle(ParticleTag.frozen, ParticleTag.weedy, toggles);
        PriorityParticle(ParticleTag.wilted, ParticleTag.weedy, toggles);
        PriorityParticle(ParticleTag.warmed, ParticleTag.frozen, toggles);
        PriorityParticle(ParticleTag.ready, ParticleTag.frozen, toggles);
        PriorityParticle(ParticleTag.ready, ParticleTag.wilted, toggles);
        PriorityParticle(ParticleTag.ready, ParticleTag.weedy, toggles);


        return toggles;
    }

    void PriorityParticle(ParticleTag a, ParticleTag b, bool[] toggles) {
        if (toggles[(int)a]) {
            toggles[(int)b] = false;
        }
    }

    public bool Render_Tilled(bool toggle) {
        if (renderedState.tilled == toggle) {
            return false; //no change
        }

        if (toggle == true) {
            //create tilled ground if one doesnt exist
            if (tileObject == null) {
                // The tilled ground is spawned once and kept. Neighbours are recalculated so
                // adjacent tiles update to match it.
                tileObject = Instantiate(
                    DataLibrary.Get().tileObject).GetComponent<NeighbourAware>();

                tileObject.transform.position = transform.position;


                tileObject.RecalculateInclNeighbours();
            }
        }
        if (toggle == false) {
            //destroy, but only if it needs to be destroyed
            if (tileObject) {
                if ((bool)tileObject) {
                    tileObject.End();
                }
            }
        }

        //save state
        renderedState.tilled = toggle;

        return true; //yes, something changed
    }

    public bool Render_Wet(bool toggle) {
        if (renderedState.wet == toggle) {
            return false; //no change
        }

        if (toggle) {
            // The layer count encodes wetness: one layer is dry ground and a second layer is the
            // wet pattern. These checks stop a second wet layer from being added and stop the base
            // layer from being removed.
            if (tileObject.tileTypes.Length <= 1) {
                tileObject.AddLayer(DataLibrary.Get().neighbourPatterns[1]);
            }
        }

        if (toggle == false) {
            //destroy, but only if it needs to be destroyed
            if (tileObject.tileTypes.Length > 1) {
                tileObject.RemoveLastLayer();
            }
        }

        //save state
        renderedState.wet = toggle;

        return true; //yes, something changed
    }

    bool Render_Crop(TileStuff.TileObject_Farm fd) {
        bool changed = false;

        int newCropGrow = fd.GetCropGrowthIndex();

        // Frozen is checked last, so a crop that is both wilted and frozen renders as frozen.
        int aliveState = 0; //0 = alive, 1 = wilted, 2 = frozen
        if (fd.cropWilted) {
            aliveState = 1;
        }
        if (fd.cropFrozen) {
            aliveState = 2;
        }

        // Redraws when either the alive state or the growth stage differs from what is drawn.
        if (aliveState != renderedState.aliveState || newCropGrow != renderedState.cropGrowthIndex) {
            Show_GrownCrop(newCropGrow, fd.crop, aliveState);
            changed = true;
        }



        return changed;
    }


    public void Show_GrownCrop(int index, CropData crop, int alive) {

        // Index -1 means there is no crop: the mesh object is destroyed and the cache records -1.
        if (index == -1) {
            if (cropMesh != null) {
                Destroy(cropMesh.gameObject);
                cropMesh = null;
            }
        }
        else {
            if (cropMesh == null) {
                //create the mesh. -- sharing the mesh data but not the object/renderer.
                cropMesh = HelperMonkey.MakeMesh_CustomMaterial(crop.meshes[index], GraphicsLibrary.Get().biggerSwatch).GetComponent<MeshFilter>();
                //offset the thing with a few variances for visual appeals
                cropMesh.transform.position = transform.position + Vector3.up * crop.vOffset;
                // The rotation and a scale between 0.93 and 1.07 are randomized once, when the
                // crop object is created, not on each growth stage.
                cropMesh.transform.rotation = HelperMonkey.GetRandomRotation(false);
                cropMesh.transform.localScale = Vector3.one * Random.Range(.93f, 1.07f);

                cropRenderer = cropMesh.GetComponent<MeshRenderer>();
            }
            if (dodebug) {
                Debug.Log("changing mesh and material");
            }


            // Wilted crops swap to the dead mesh. Frozen crops keep the normal mesh and differ
            // only by material.
            Mesh newMesh = alive == 1 ? crop.deadMeshes[index] : crop.meshes[index];
            Material[] justOneOfEm = new[] {
                    GraphicsLibrary.Get().biggerSwatch,
                    GraphicsLibrary.Get().dehydrated,
                    GraphicsLibrary.Get().frozenCrop,
            };

            // alive picks the material by index: 0 for the normal swatch, 1 for dehydrated, 2 for
            // frozen.
            Material newMat = justOneOfEm[alive];
            //change mesh
            cropMesh.sharedMesh = newMesh;
            renderedState.msh = newMesh;
            //change material
            cropRenderer.sharedMaterial = newMat;
            renderedState.mat = newMat;
        }

        //save 
        renderedState.cropGrowthIndex = index;
        // The cache is updated even when the crop is removed, so the next Render_Crop compares
        // against -1.
        renderedState.aliveState = alive;
    }


    public void ForceInteractableRendererChange(Material mat, Renderer r) {

        GetComponent<Interactable>().ForceRendererChange(mat, r);

    }
    #endregion
    #endregion

}
