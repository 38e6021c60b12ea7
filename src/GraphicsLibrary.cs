/*
 * Serves as an asset of shared visual references, such as prefabs, materials, meshes, curves,
 * colours and camera settings, reached through Get() from DataLibrary. Static helpers rescale
 * meshes to a target size, tint particle systems, grey out UI and wrap text in colour tags.
 * Instance methods build recoloured mesh copies and tinted materials, and render a player portrait
 * to a texture. The two portrait methods share a hook transform and a camera that are created on
 * first use and kept in non-serialized fields.
 */
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsLibrary : ScriptableObject
{
	[System.Serializable]
	public class SaveFileColor
	{
		public Color colorA;

		public Color colorB;
	}

	public string filter;

	public GameObject wobbleDriverPrefab;

	public GameObject wobbleDriverPrefab2;

	public float modalFXLerpSpeed = 4f;

	public AnimationCurve[] pop;

	public float popSize;

	public float popDuration;

	public AnimationClip standardPlayerIdle;

	public AnimationClip[] playerNoInputIdles;

	public AnimationCurve blueCurve;

	public AnimationCurve greenCurve;

	public AnimationCurve linear;

	public AnimationCurve redCurve;

	public AnimatorOverrideController testoverride;

	public CameraSetting testCutScene;

	public Color clearsightColor;

	/// <summary>
	/// Used by HighlightRichText; highlightTextColorB is used by HighlightRichText_Yellow.
	/// </summary>
	public Color higlightTextColor;

	public Color highlightTextColorB;

	public Sprite trafficCone;

	public CameraSetting miningCam;

	public CameraSetting[] fishingCams_badgetown;

	public CameraSetting[] fishingCams_wildlands;

	public Color testColor;

	public Color[] darkBattleColor;

	public float darkBattleTimingMultiplier;

	public Gradient test;

	public Color[] oobletRarityColors;

	public Color[] rainbowText;

	/// <summary>
	/// Used by MakePortraitOfPlayer to fill every slot of the lighting schedule while the portrait
	/// is rendered.
	/// </summary>
	public DaySchedule sunnyDay;

	public float bounceTime;

	public float darkBattleAmt;

	public float modalAberration;

	public float modalblur;

	public float modalBlurSpread;

	public float modalVignetteIntensity;

	public float poopShake;

	public float poopWait = 0.05f;

	public float testRot;

	/// <summary>
	/// Written to the global shader float toonLit_saturation just before the portrait camera
	/// renders.
	/// </summary>
	public float uiBrightenShaderValue = 1.5f;

	public GameObject farmExpansionGate;

	public GameObject frunbunsFixup;

	public GameObject airShinies;

	public GameObject deWeedFX;

	public GameObject eatEffect;

	public GameObject levelUpEffect;

	public GameObject getPoof;

	public GameObject getPoof2;

	public GameObject treeLeaves;

	public GameObject groundPuff;

	public GameObject groundPuff_forRock;

	public GameObject sparkleMoment;

	public GameObject groundPuff_noDelay;

	public GameObject hairSprayerPrefab;

	public GameObject mailbox_particleEffect;

	public GameObject placementTileGrid;

	public GameObject placementTileGrid_smaller;

	public GameObject seedDisplayBox;

	public GameObject splat;

	public GameObject toot;

	public GameObject trigger_particleEffect;

	public GameObject wateringCanFX;

	public GameObject lineForNav;

	public GameObject navigationMagic;

	public GameObject fertDrop;

	public GameObject[] friendshipParticles;

	public BattleMoveAnimationQueue bloopBloopAnim;

	public BattleMoveAnimationQueue potionAnim;

	public BattleParticles bloopBloopParticles;

	public BattleParticles potionParticles;

	public GameObject discountSign;

	public GameObject work_dirtLoop;

	public GameObject work_waterLoop;

	public Material unlitSwatch;

	public int dontRenderLayer;

	public int[] tutorialPointingOrientations;

	public EnviroParticles_Props[] enviroParticles;

	public Material biggerSwatch;

	public Material justForGummies;

	public Material dehydrated;

	public Material frozenCrop;

	public Material greyedOutOobletMatA;

	public Material greyedOutOobletMatB;

	public Material blueMaterial;

	public Material cloudsMaterial;

	public Material ghostMaterial_no;

	public Material ghostMaterial_yes;

	/// <summary>
	/// Assigned to UI graphics by GreyOut when greying is switched on.
	/// </summary>
	public Material greyedOutUIShader;

	public Material hairMaterial;

	public Material highlightMaterial;

	public Material normalMaterial;

	public Material playerStandardSwatch;

	public Material reColourableMaterial;

	public Material redMaterial;

	public Material shinySwatch;

	public Mesh starMeshForFigs;

	public Material slightlyBrighterMaterial;

	public Material specMat;

	public Material standardSwatch;

	public Material yellowMaterial;

	public Material dayTimeWindowMat;

	public Material[] iluminatedMats;

	public Material[] npcMaterials_forBrighty;

	public MaterialCollection[] materialCollections;

	public Mesh farmingCursor;

	public Mesh deleteCursor;

	public Mesh deleteCursor_large;

	public GameObject deleteHighlight;

	public Mesh gummiesMesh;

	public Mesh playerEyebrow;

	public Mesh[] clouds;

	public Mesh[] flooringMeshes;

	public Mesh[] paintTinMeshes;

	public Mesh[] sprayBottleMeshes;

	public Mesh[] wallpaperMeshes;

	public NumberLibrary.MinMax modalAberrationRange;

	public NumberLibrary.MinMax modalBlurRange;

	public NumberLibrary.MinMax modalBlurSpreadRange;

	public NumberLibrary.MinMax modalVigNetteIntensityRange;

	public EaseType bounceEase;

	public EaseType doorEase;

	public EaseType doorSlideEase;

	[Space(200f)]
	public float testZoomAmount = 2f;

	public float testFOVAmount = -2f;

	public RuntimeAnimatorController awakenController;

	public RuntimeAnimatorController testoverride_default;

	public SaveFileColor[] saveFileColors;

	public Sprite fallbackSprite;

	public Sprite jelliesSprite;

	public Sprite transparentSprite;

	/// <summary>
	/// biggerSwatcht and biggerSwatch_softTint are swapped into environmentSwatch by
	/// SceneWasLoaded.
	/// </summary>
	public Texture2D biggerSwatcht;

	public Texture2D biggerSwatch_softTint;

	public Texture2D standardSwatcht;

	public UI_KapowText.Kapow levelUpKapow;

	public UI_KapowText.Kapow loveKapow;

	public UI_KapowText.Kapow questKapow1;

	public UI_KapowText.Kapow questKapow2;

	public UI_KapowText.Kapow sceneIntroKapow;

	public UI_KapowText.KapowDeets levelUpKapowDeets;

	public UI_KapowText.KapowDeets loveKapowDeets;

	public UI_KapowText.KapowDeets questKapow1Deets;

	public UI_KapowText.KapowDeets questKapow2Deets;

	public UI_KapowText.KapowDeets sceneIntroKapowDeets;

	public Vector2[] tutorialPointingPositions;

	public UI_KapowText.Kapow youWinKapow1;

	public UI_KapowText.Kapow youWinKapow2;

	public UI_KapowText.KapowDeets youWinKapow1Deets;

	public UI_KapowText.KapowDeets youWinKapow2Deets;

	public UI_KapowText.KapowDeets youLoseKapow1Deets;

	public UI_KapowText.KapowDeets youLoseKapow2Deets;

	public Vector3 bounceVal;

	public Vector3 testRotForWC;

	public Mesh[] badgeBoxMeshes;

	public Mesh recipeCardMesh;

	public Mesh blueprintCardMesh;

	public AnimationCurve textAnimationCurve;

	public Mesh rock;

	public float rockTime;

	public float rockScale;

	/// <summary>
	/// Not saved with the asset; created once by MakePortraitOfPlayer and reused on later calls.
	/// </summary>
	[System.NonSerialized]
	private Camera portraitCam;

	/// <summary>
	/// Parent transform the player model is drawn under for portraits, created by whichever
	/// portrait method runs first.
	/// </summary>
	[System.NonSerialized]
	private Transform hook;

	/// <summary>
	/// These three values place the hook only when it is first created; later changes do not move
	/// an existing hook.
	/// </summary>
	public Vector3 portraitHookPos;

	public Vector3 portraitHookRot;

	public Vector3 portraitHookScale;

	public Color testColor2;

	public Color testColor3;

	public Material potionMaterial;

	public Material environmentSwatch;

	public CameraSetting[] FishingCams()
	{
		// Every scene other than newBadgetown_whitebox gets the wildlands set.
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.newBadgetown_whitebox)
		{
			return fishingCams_wildlands;
		}
		return fishingCams_badgetown;
	}

	public static void ResizeMesh(Transform meshTransform, MeshRenderer meshRenderer, RenderUIMesh.SizeAdjusterMethod sizeAdjusterMethod, float sizeMultiplier)
	{
		// Scale is reset first so the measured bounds are not affected by an earlier resize.
		meshTransform.localScale = Vector3.one;
		Bounds bounds = meshRenderer.bounds;
		float num = 1f;
		switch (sizeAdjusterMethod)
		{
		case RenderUIMesh.SizeAdjusterMethod.height:
			num = bounds.size.y;
			break;
		case RenderUIMesh.SizeAdjusterMethod.magnitude:
			num = bounds.size.magnitude;
			break;
		case RenderUIMesh.SizeAdjusterMethod.width:
			num = bounds.size.x;
			break;
		case RenderUIMesh.SizeAdjusterMethod.heightAndWidth:
			// Takes the larger of width and height, so both fit inside the target size.
			num = ((!(bounds.size.x > bounds.size.y)) ? bounds.size.y : bounds.size.x);
			break;
		default:
			num = 1f;
			break;
		}
		// For example, a mesh 2 units tall using the height method with multiplier 1 gets a local
		// scale of 0.5.
		meshTransform.localScale = Vector3.one * (1f / num) * sizeMultiplier;
	}

	public static void RecolourParticles(Transform root, Color recolor)
	{
		// GetComponentsInChildren includes the root itself, so a particle system on root is tinted
		// as well.
		ParticleSystem[] componentsInChildren = root.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			ParticleSystem.MainModule main = particleSystem.main;
			// Reads the constant colour of startColor and writes the product back, so calling this
			// repeatedly compounds the tint.
			main.startColor = main.startColor.color * recolor;
		}
	}

	public static Mesh GetCentered(Mesh src)
	{
		// Works on a copy so the source mesh asset keeps its pivot.
		Mesh mesh = Object.Instantiate(src);
		CollectableItem.CenterObjectPivot(mesh);
		return mesh;
	}

	public static void GreyOut(GameObject root, bool toggle, bool fadeText = true, bool ignoreDisabled = false)
	{
		MaskableGraphic[] componentsInChildren = root.GetComponentsInChildren<MaskableGraphic>();
		foreach (MaskableGraphic maskableGraphic in componentsInChildren)
		{
			if (!ignoreDisabled || maskableGraphic.gameObject.activeInHierarchy)
			{
				// TMP_SubMeshUI parts are left alone; text is dimmed through its alpha further
				// down instead.
				if (!(maskableGraphic == null) && !(maskableGraphic.GetType() == typeof(TMP_SubMeshUI)))
				{
					// Turning greying off assigns null, which returns the graphic to its default
					// material.
					maskableGraphic.material = ((!toggle) ? null : Get().greyedOutUIShader);
				}
			}
		}
		if (!fadeText)
		{
			return;
		}
		TMP_Text[] componentsInChildren2 = root.GetComponentsInChildren<TMP_Text>();
		foreach (TMP_Text tMP_Text in componentsInChildren2)
		{
			if (!ignoreDisabled || tMP_Text.gameObject.activeInHierarchy)
			{
				Color color = tMP_Text.color;
				// Greyed text drops to 25% alpha, and clearing the flag restores full alpha.
				color.a = ((!toggle) ? 1f : 0.25f);
				tMP_Text.color = color;
			}
		}
	}

	public static string Highlight(string src)
	{
		return src.Replace("[hl]", "<color=#FFB908>").Replace("[/hl]", "</color>");
	}

	public static void GreyOutText(GameObject root)
	{
		TMP_Text[] componentsInChildren = root.GetComponentsInChildren<TMP_Text>();
		foreach (TMP_Text tMP_Text in componentsInChildren)
		{
			Color color = tMP_Text.color;
			// Averages the channels into a grey and then tints it toward blue. For example, white
			// becomes (1.05, 1, 1.5), and the lerp toward (0.3, 0.3, 0.6) gives about (0.825,
			// 0.79, 1.23).
			float num = (color.r + color.g + color.b) / 3f;
			color.r = num * 1.05f;
			color.g = num * 1f;
			color.b = num * 1.5f;
			color = Color.Lerp(color, new Color(0.3f, 0.3f, 0.6f, 1f), 0.3f);
			tMP_Text.color = color;
		}
	}

	public string HighlightRichText(string src)
	{
		// The colour placeholder is replaced before the text, so any "CULLER" inside src is left
		// as written.
		return "<color=CULLER>msg</color>".Replace("CULLER", RainbowText.ColorToHex(higlightTextColor)).Replace("msg", src);
	}

	public string HighlightRichText_Yellow(string src)
	{
		return "<color=CULLER>msg</color>".Replace("CULLER", RainbowText.ColorToHex(highlightTextColorB)).Replace("msg", src);
	}

	public Mesh InstanceRecolouredMesh(Mesh mesh, int recolourSteps)
	{
		Mesh mesh2 = Object.Instantiate(mesh);
		mesh2.name = "instanced mesh";
		// The step picks a cell on a grid 16 columns wide, with each column 1/16 of the texture
		// across and each row 1/8 down. For example, 18 gives column 2 and row 1, an offset of
		// (0.125, -0.125).
		int num = recolourSteps % 16;
		int num2 = recolourSteps / 16;
		Vector2 vector = new Vector2(0.0625f * (float)num, -0.125f * (float)num2);
		Vector2[] array = new Vector2[mesh2.uv.Length];
		for (int i = 0; i < array.Length; i++)
		{
			bool flag = false;
			// Only UVs in the upper half (y at or above 0.5) are shifted; the lower half keeps its
			// original colours.
			if ((double)mesh2.uv[i].y < 0.5)
			{
				flag = true;
			}
			Vector2 vector2 = mesh2.uv[i];
			if (!flag)
			{
				vector2 += vector;
			}
			array[i] = vector2;
		}
		mesh2.uv = array;
		return mesh2;
	}

	public static GraphicsLibrary Get()
	{
		return DataLibrary.Get().graphicsLibrary;
	}

	public MaterialCollection GetCollection(Material mat)
	{
		MaterialCollection[] array = materialCollections;
		foreach (MaterialCollection materialCollection in array)
		{
			// Matches on the collection's normalMaterial and returns the first match, or null.
			if (materialCollection.normalMaterial == mat)
			{
				return materialCollection;
			}
		}
		return null;
	}

	public Material GenerateMat(Texture2D texture, Vector2 tiling)
	{
		// Copies the biggerSwatch material so the shared asset is not changed.
		Material material = Object.Instantiate(Get().biggerSwatch);
		material.mainTexture = texture;
		material.mainTextureScale = tiling;
		return material;
	}

	public Material GenerateMat(Texture2D texture, Vector2 tiling, Color color)
	{
		Material material = GenerateMat(texture, tiling);
		material.color = color;
		return material;
	}

	public void PrepareForPortraitOfPlayer()
	{
		UIPlayer uIPlayer = UIPlayer.I();
		if (hook == null)
		{
			hook = new GameObject("PLAYERPORTRAITHOOK").transform;
			hook.localPosition = portraitHookPos;
			hook.localRotation = Quaternion.Euler(portraitHookRot);
			hook.localScale = portraitHookScale;
		}
		uIPlayer.BeDrawn(hook);
	}

	public Texture MakePortraitOfPlayer()
	{
		// A new 512x512 texture with a depth buffer and 8x antialiasing is created on each call,
		// and it goes to the caller.
		RenderTexture renderTexture = new RenderTexture(512, 512, 24);
		renderTexture.antiAliasing = 8;
		renderTexture.filterMode = FilterMode.Bilinear;
		if (portraitCam == null)
		{
			GameObject gameObject = new GameObject("PLAYERPORTRAITCAM");
			portraitCam = gameObject.AddComponent<Camera>();
			portraitCam.cullingMask = DataLibrary.Get().renderUIMask;
			portraitCam.orthographic = true;
			// The camera is kept disabled so it renders only through the explicit Render call
			// below.
			portraitCam.enabled = false;
			portraitCam.clearFlags = CameraClearFlags.Depth;
		}
		portraitCam.orthographicSize = 0.67f;
		portraitCam.transform.position = new Vector3(-100f, 0f, 100f);
		portraitCam.targetTexture = renderTexture;
		UIPlayer uIPlayer = UIPlayer.I();
		if (hook == null)
		{
			hook = new GameObject("PLAYERPORTRAITHOOK").transform;
			hook.localPosition = portraitHookPos;
			hook.localRotation = Quaternion.Euler(portraitHookRot);
			hook.localScale = portraitHookScale;
		}
		uIPlayer.BeDrawn(hook);
		uIPlayer.GetComponentInChildren<FaceAnimator>().ForceFace();
		// The lighting state is saved here, replaced with a fixed sunnyDay schedule for the
		// render, and then restored and recalculated so the scene lighting returns to what it was.
		DaySchedule[] days = LightingSystem.instance.days;
		bool manualControl = LightingSystem.instance.manualControl;
		int newTime = LightingSystem.instance.newTime;
		LightingSystem.instance.days = new DaySchedule[3]
		{
			Get().sunnyDay,
			Get().sunnyDay,
			Get().sunnyDay
		};
		LightingSystem.instance.manualControl = true;
		LightingSystem.instance.newTime = 720;
		LightingSystem.instance.NewCalculate();
		Shader.SetGlobalFloat("toonLit_saturation", uiBrightenShaderValue);
		portraitCam.Render();
		LightingSystem.instance.days = days;
		LightingSystem.instance.manualControl = manualControl;
		LightingSystem.instance.newTime = newTime;
		LightingSystem.instance.NewCalculate();
		// Detaching the texture keeps later uses of the camera from drawing into the returned
		// portrait.
		portraitCam.targetTexture = null;
		return renderTexture;
	}

	internal void SceneWasLoaded(SceneTag s)
	{
		// This changes the shared material asset itself, so every renderer using environmentSwatch
		// picks up the new texture.
		environmentSwatch.mainTexture = ((s != SceneTag.badgetownWilds) ? biggerSwatcht : biggerSwatch_softTint);
	}
}
