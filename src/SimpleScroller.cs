using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.EventSystems;
/// <summary>
/// On Forest it seemed you had to manually keydown/up a direction input or something and it wouldnt count because the input wasnt grabbed or something i dont know,
/// I do pretty sure getaxis fixed it for me, but im unsure why its broken. this script is like derived from scroller and adjusted a lot
/// </summary>
public class SimpleScroller : MonoBehaviour {

	Transform[] children;
	public RectTransform scrollRect;
	public UnityEngine.UI.Image theresMoreUpArrow;
	public UnityEngine.UI.Image theresMoreDownArrow;


	// Use this for initialization
	void Start () {
		FetchChildren();
	}

	public void FetchChildren() {
		// Only active children are collected.
		children = scrollRect.GetComponentsInChildren<Transform>(false);
	}

	public void KBMouse_Update() {
		var stahp = scrollRect.anchoredPosition;

		//if there's no change dont do it
		if (NoScroll()) {
			stahp.y = 0f;
			scrollRect.anchoredPosition = stahp;
			return;
		}

		var m = -InputController.I().Controller().GetAxis("scrollwheel");
		m *= NumberLibrary.Get().scrollspeed;

		
			stahp += Vector2.up * m * Time.unscaledDeltaTime;

			if (stahp.y < 0f) {
				stahp.y = 0f;
			} 

			if (stahp.y > MaxScroll() ) {
				stahp.y = MaxScroll();
			}

		scrollRect.anchoredPosition = stahp;

	}

	bool NoScroll() {
		return scrollRect.sizeDelta.y <= MaskHeight();
	}

	float MaxScroll() {
		return scrollRect.sizeDelta.y - MaskHeight() ;
		
	}

	//the mask height is the same as the transform that got brang here
	public float MaskHeight() {
		return (transform as RectTransform).sizeDelta.y;

	}

	// Update is called once per frame
	void Update () {

		#region this whole region is calling Arrows();  as well as none of the rest of the update happens if youre using mouseforscroll
		Arrows();
		//if you arent pressing controller, dont save me
		if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.keyboardAndMouse) {
			KBMouse_Update();
			return;
			//mouseforscroll
		}
		#endregion

	

	}

		/// <summary>
	/// reminds me of that starcaster thing
	/// </summary>
	void Arrows() {
		if (theresMoreDownArrow!=null && theresMoreUpArrow!=null) {

		}
	}

	


	EventSystem es;
	EventSystem ES() {
		if (es==null)
			es = FindObjectOfType<EventSystem>();
		return es;
	}
}
