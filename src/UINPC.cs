/*
 * Keeps one UI copy of each NPC, stored in the static uiNPCs array at the index of its NPCName
 * value. On a miss, Get instantiates the NPC prefab, switches its animator to unscaled time and
 * takes its mouth, head and override controller. It then puts its renderers on layer 5, Unity's
 * built-in UI layer, and destroys the NPCController component. Each frame the copy follows
 * hookTo's position, rotation and world scale.
 */
using UnityEngine;

public class UINPC : MonoBehaviour {

	/// <summary>
	/// The array is created lazily by Get, sized to the number of NPCName values.
	/// </summary>
	public static UINPC[] uiNPCs;
	public Transform mouth;
	public Transform head;
	public NPCName who;
	public Transform hookTo;
	AnimatorOverrideController overrideController;
	

	void BeDrawn(Transform hk) {
		gameObject.SetActive(true);
		hookTo = hk;
	}

	public void End() {
		gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
	// Update is called once per frame
	void Update () {
		if (! hookTo)
			return;
		
		transform.position = hookTo.position;
		transform.rotation = hookTo.rotation;
		transform.localScale = hookTo.lossyScale;
	}

	public static void End(NPCName whom) {
		var get = HelperMonkey.SafeFetch<UINPC>((int)whom, uiNPCs);
		if (get) {
			// The slot is cleared before destroying, so the next Get builds a fresh copy.
			uiNPCs[(int)whom] = null;
			get.End();
		}
	}


	

	public static UINPC Gat(NPCName whome) {
		var get = HelperMonkey.SafeFetch<UINPC>((int)whome, uiNPCs);
		// Each fetch resets the idle clip to the fallback clip.
		get.OverrideAnimation(NPCLibrary.Get().fallbackAnimationClip2);
		return get;
	}

	public void OverrideAnimation(AnimationClip clip) {
		// Replaces the clip bound to the "stubClip_idle" key in the override controller captured
		// from the NPCController at creation.
		overrideController["stubClip_idle"] = clip;
	}

	public static UINPC Get(NPCName whom, Transform hook) {
		if (uiNPCs == null || uiNPCs.Length == 0) {
			uiNPCs = new UINPC[System.Enum.GetNames(typeof(NPCName)).Length];
		}

		if (uiNPCs[(int)whom] != null ) {
			return uiNPCs[(int)whom];
		} else {

			
			
			
			var toClone = StaticNPCData.Get(whom).prefab;

			// For tinstle and gimble, altPrefab is used instead of prefab.
			if (whom == NPCName.tinstle || whom == NPCName.gimble) {
				toClone = StaticNPCData.Get(whom).altPrefab;
			}
			GameObject g = Instantiate(toClone, hook.position, hook.rotation);
			UINPC ret = g.AddComponent<UINPC>();
			ret.hookTo = hook;


			NPCController controller = g.GetComponent<NPCController>();

			
			controller.animator = controller.GetComponent<Animator>();
			// Unscaled time keeps the animation playing when Time.timeScale is zero.
			controller.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			controller.OverrideIdleAnimation(NPCLibrary.Get().fallbackAnimationClip2);
			ret.overrideController = controller.overrideController;

			controller.animator.SetBool("talking",false);
			
			ret.mouth = controller.Mouth();
			ret.head = controller.head;

			var children = controller . GetComponentsInChildren<Renderer>(true);
			foreach (var item in children) {
				item . gameObject.layer = 5;
			}

			if (controller != null) {
				// The controller is destroyed only after its animator, mouth, head and override
				// controller have been copied into this component.
				Destroy(controller);
			}
			uiNPCs[(int)whom] = ret;
			return ret;
		}
	}

	public static void BeDrawn(NPCName npc, Transform npchk) {
		var get = HelperMonkey.SafeFetch<UINPC>((int)npc, uiNPCs);
		if (get) {
		get.BeDrawn(npchk);
		}
	}
}
