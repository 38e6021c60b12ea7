using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.EventSystems;
/// <summary>
/// On Forest it seemed you had to manually keydown/up a direction input or something and it wouldnt count because the input wasnt grabbed or something i dont know,
/// I do pretty sure getaxis fixed it for me, but im unsure why its broken. this script is like derived from scroller and adjusted a lot
/// </summary>
public class SimpleScroller2 : MonoBehaviour {

	/// <summary>
	/// Invisible markers parented to this mask, anchored to its top centre. Setting their world
	/// position converts a point into mask-local y, where 0 is the top edge and -MaskHeight() is
	/// the bottom edge.
	/// </summary>
	RectTransform helper_top;
	RectTransform helper_bottom;
	public float buffer = 20f;
	public RectTransform scrollRect;
	public UnityEngine.UI.Image theresMoreUpArrow;
	public UnityEngine.UI.Image theresMoreDownArrow;

	//this is for gif essay, because the question index thing is controlled by the left stick, you dont wanna actually scroll up and down 
	//in that instance and go through the options
	public bool scrollWithoutInteractablesOnConroller = false;

	//im only like. fixing this.
		void Awake() {
			// These must exist before Update, PositionHelpers or IsOutsideBounds use them.
			helper_bottom = CreateHelper();
			helper_top = CreateHelper();
		}

		RectTransform CreateHelper() {
			var ret = new GameObject("helper" , typeof(RectTransform)).transform as RectTransform;
			ret.SetParent(transform);
			ret.anchoredPosition = Vector2.zero;
			ret.pivot = new Vector2(.5f,.5f);
			ret.anchorMin = new Vector2(.5f,1);
			ret.anchorMax = new Vector2(.5f,1);
			ret.sizeDelta = new Vector2(10,10);
			return ret;
		}


		public void NonInteractable_Scroll(float speed, float speedMult) {
			var stahp = scrollRect.anchoredPosition;

			//if there's no change dont do it
			if (NoScroll()) {
				stahp.y = 0f;
				scrollRect.anchoredPosition = stahp;
				return;
			}

			var m = speed;
			m *= speedMult;


				stahp += Vector2.up * m * Time.unscaledDeltaTime;

				if (stahp.y < 0f) {
					stahp.y = 0f;
				} 

				if (stahp.y > MaxScroll() ) {
					stahp.y = MaxScroll();
				}

			scrollRect.anchoredPosition = stahp;

		}
		public void LeftStick_Update() {
			// The stick speed is half the wheel speed.
			NonInteractable_Scroll( - InputController.I().Controller().GetAxis("freeCam_pitch") , NumberLibrary.Get().scrollspeed * .5f);
		}
		public void KBMouse_Update() {
			NonInteractable_Scroll( - InputController.I().Controller().GetAxis("scrollwheel") , NumberLibrary.Get().scrollspeed);
		}


		public void Controller_Update() {
			var stahp = scrollRect.anchoredPosition;

			//if there's no change dont do it
			if (NoScroll()) {
				stahp.y = 0f;
				scrollRect.anchoredPosition = stahp;
				return;
			}
			GameObject g = ES().currentSelectedGameObject;
			if (g == null)
				return;

			// Selections outside this mask are ignored, so other menus do not scroll it.
			if (!g.transform.IsChildOf(transform))
				return;
			var prt = g.transform as RectTransform;
			PositionHelpers(prt);

			

			// A positive top marker means the selection's top, plus the buffer, is above the mask.
			// The content moves down by that overshoot.
			if (helper_top.anchoredPosition.y > 0f) {
				var ot=Mathf.Abs(helper_top.anchoredPosition.y);
				stahp.y -= ot;
			}

			// The bottom works the same way: overshoot below -MaskHeight() moves the content up.
			if (helper_bottom.anchoredPosition.y < 0f - MaskHeight()) {
				var ot=0f - helper_bottom.anchoredPosition.y - MaskHeight();
				stahp.y += ot;
			}

			// This eases toward the target at a factor of 10 per second in unscaled time, instead
			// of jumping.
			scrollRect.anchoredPosition = Vector2.Lerp(scrollRect.anchoredPosition,stahp, Time.unscaledDeltaTime * 10f);

		}


		void PositionHelpers(RectTransform t) {
			helper_top.position = t.position;
			
			var oof=helper_top.anchoredPosition;
			// This assumes the selection's pivot is centred, so half its height reaches each edge.
			// Each marker is then pushed out by buffer.
			oof.y += t.sizeDelta.y * .5f;
			helper_top.anchoredPosition = oof;
			oof.y -= t.sizeDelta.y;
			helper_bottom.anchoredPosition = oof;
			helper_bottom.anchoredPosition = helper_bottom.anchoredPosition - (Vector2.up * buffer);
			helper_top.anchoredPosition = helper_top.anchoredPosition + (Vector2.up * buffer);



		}

		/// <summary>
		/// Returns 0 if t's centre is within upperPadding of the top or above it. Returns 1 if it
		/// is near or below the bottom. Returns -1 otherwise.
		/// </summary>
		public int IsOutsideBounds(RectTransform t, float upperPadding, float lowerPadding) {
			helper_top.position = t.position;
			if (helper_top.anchoredPosition.y > 0 - upperPadding) {
				return 0;
			}
			if (helper_top.anchoredPosition.y < 0 - MaskHeight() + lowerPadding) {
				return 1;
			}
			return -1;
		}
		public int IsOutsideBounds(RectTransform t, float padding=0) {
			return IsOutsideBounds(t,padding,padding);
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
			if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.controller) {
				if (scrollWithoutInteractablesOnConroller) {
					LeftStick_Update();
				} else {
					Controller_Update();
				}
				
				return;
			}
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
