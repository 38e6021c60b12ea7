using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
/// <summary>
/// alright ok so the button scroll clamping system doesnt really work that well yet, BUT I THINK I FIGURED OUT A SOLUTION!
/// Figure out which buttons have navigation where you can go "outside of the frame" and try to detect that n do the thing
/// The sliders thing works 
/// </summary>
public class Scroller : MonoBehaviour {

	/// <summary>
	/// Start overwrites this with the nearest parent Canvas.
	/// </summary>
	public Canvas cvs;
	UnityEngine.UI.Button[] buttons;
	public Transform maxPosition;
	public Transform minPosition;
	public float cellSize = 1f;
	public float scrollTime = 0.3f;
	public EaseType ease = EaseType.SineInOut;
	//ui is flipped oops
	public bool switchDirectionDebug = false;
	/// <summary>
	/// True while a BeginScroll tween runs. Selection checks are skipped meanwhile so scrolls do
	/// not stack.
	/// </summary>
	bool isScrolling;
	/// <summary>
	/// this is used for buttons arrow count calculations
	/// </summary>
	public RectTransform scrollRect;

	public UnityEngine.UI.Image theresMoreUpArrow;
	public UnityEngine.UI.Image theresMoreDownArrow;

	/// <summary>
	/// Never above totalRows once CalculateRows has run.
	/// </summary>
	public int rowsOnScreen;
	public int totalRows;
	
	public bool horizontal;
	







	// Use this for initialization
	void Start () {
		cvs = GetComponentInParent<Canvas>();
		FetchButtons();
	}

	void OnDisable () {
		isScrolling = false;
	}

	public void FetchButtons() {
		buttons = GetComponentsInChildren<UnityEngine.UI.Button>();
	}

	/// <summary>
	/// Rows are rounded up, so 7 items at 3 per row gives 3 rows. The button list is refetched
	/// because the children may have changed.
	/// </summary>
	public void CalculateRows(int totalItems, int itemsPerRow, int onScreen) {

		float rowsDec = (float)totalItems / (float)itemsPerRow;
		totalRows =Mathf.CeilToInt( rowsDec );

		rowsOnScreen = onScreen;

		if (rowsOnScreen > totalRows)
			rowsOnScreen = totalRows;

		FetchButtons();

	}

	public void KBMouse_Update() {
		// Negated so the wheel sign matches the upward anchored y used for scrolling down the
		// list. Unscaled time keeps it working while the game is paused.
		var m = -InputController.I().Controller().GetAxis("scrollwheel");
		m *= NumberLibrary.Get().scrollspeed;

		var stahp = scrollRect.anchoredPosition;
		// In horizontal mode the wheel does nothing, and the position is written back unchanged.
		if (!horizontal ){
			stahp += Vector2.up * m * Time.unscaledDeltaTime;

			// Clamped to the range 0..MaxScroll. MaxScroll is 0 or less when everything fits, so
			// the position then stays at 0.
			if (stahp.y < 0f) {
				stahp.y = 0f;
			} 

			if (stahp.y > MaxScroll() ) {
				stahp.y = MaxScroll();
			}
		}

		
		


		scrollRect.anchoredPosition = stahp;

	}

	public float MaxScroll() {
		return cellSize*(totalRows - rowsOnScreen);
	}

	public float HeightOfScrollView() {
		return rowsOnScreen * cellSize;
    }

	public float HeightOfScrollRect() {
		return cellSize * totalRows;
	}


	// Update is called once per frame
	void Update () {
		#region this whole region is calling Arrows();  as well as none of the rest of the update happens if youre using mouseforscroll
		// Arrows run every frame whatever the control scheme. Everything after the keyboard and
		// mouse return is controller only.
		Arrows();

		//if you arent pressing controller, dont save me
		if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.keyboardAndMouse) {
			KBMouse_Update();
			return;
			//mouseforscroll
		}
		#endregion

		if (!AButtonIsSelected())
			return;

		//why? because if you do fancy controller shenanigans it glitches out
		if (isScrolling)
			return;

						if (!horizontal) {
							if (ES().currentSelectedGameObject.transform.position.y > maxPosition.position.y) {
								
								float deltaPosition = ES().currentSelectedGameObject.transform.position.y - maxPosition.position.y;
								// This converts world distance into canvas units, assuming the
								// canvas world scale is 0.01 times scaleFactor.
								deltaPosition /= cvs.scaleFactor * 0.01f;		//scale factor isnt 1 btw, it goes by 0.01

		        		// The delta snaps to whole cells. A selection only slightly past the edge
		        		// still moves one full cell, so it is never stuck.
		        		deltaPosition = Mathf.Round(deltaPosition / cellSize)* cellSize;

		        		if (deltaPosition == 0f)
		          			deltaPosition = cellSize;

		        		StartCoroutine(BeginScroll(deltaPosition));
		      		}

		      		if (ES().currentSelectedGameObject.transform.position.y < minPosition.position.y) {
		        		
								float deltaPosition = ES().currentSelectedGameObject.transform.position.y - minPosition.position.y;
								deltaPosition /= cvs.scaleFactor * 0.01f;		//scale factor isnt 1 btw, it goes by 0.01


								//gimme the delta cell, then get the prefab's intended position, then move the scroll rect by that amount
		        		deltaPosition = Mathf.Round(deltaPosition / cellSize)* cellSize;

		        		if (deltaPosition == 0f)
		          			deltaPosition = - cellSize;

		        		StartCoroutine(BeginScroll(deltaPosition));
		      		}
						} else {
								// The horizontal branch snaps the same way, so a delta that
								// rounds to 0 still moves one full cell.
								if (ES().currentSelectedGameObject.transform.position.x > maxPosition.position.x) {
								
								float deltaPosition = ES().currentSelectedGameObject.transform.position.x - maxPosition.position.x;
								deltaPosition /= cvs.scaleFactor * 0.01f;		//scale factor isnt 1 btw, it goes by 0.01

		        		deltaPosition = Mathf.Round(deltaPosition / cellSize)* cellSize;

		        		if (deltaPosition == 0f)
		          			deltaPosition = cellSize;

		        		StartCoroutine(BeginScroll(deltaPosition));
		      		}

		      		if (ES().currentSelectedGameObject.transform.position.x < minPosition.position.x) {
		        		
								float deltaPosition = ES().currentSelectedGameObject.transform.position.x - minPosition.position.x;
								deltaPosition /= cvs.scaleFactor * 0.01f;		//scale factor isnt 1 btw, it goes by 0.01


								//gimme the delta cell, then get the prefab's intended position, then move the scroll rect by that amount
		        		deltaPosition = Mathf.Round(deltaPosition / cellSize)* cellSize;

		        		if (deltaPosition == 0f)
		          			deltaPosition = - cellSize;

		        		StartCoroutine(BeginScroll(deltaPosition));
		      		}
						}
	}

	/// <summary>
	/// reminds me of that starcaster thing
	/// </summary>
	void Arrows() {
		// Both arrows must be assigned or neither is updated. Buttons is assumed to have been
		// fetched.
		if (theresMoreDownArrow!=null && theresMoreUpArrow!=null) {


		var evenHigher = false;
		var evenLower = false;

			for (int i = 0;i < buttons.Length; i ++) {

				if (buttons[i] == null)
					continue;
				
				// Inactive or disabled buttons do not count as off-screen content.
				if (!buttons[i] . gameObject . activeSelf)
					continue;


				if (!buttons[i] . IsActive())
					continue;
				if (!horizontal) {
					if(buttons[i].transform.position.y < minPosition.position.y) {
						evenLower = true;
					}

					if(buttons[i].transform.position.y > maxPosition.position.y) {
						evenHigher = true;
					}
				}else {
					if(buttons[i].transform.position.x < minPosition.position.x) {
						evenLower = true;
					}

					if(buttons[i].transform.position.x > maxPosition.position.x) {
						evenHigher = true;
					}
				}

				
			}
			theresMoreUpArrow.enabled = evenHigher;
			theresMoreDownArrow.enabled = evenLower;
			
		}
	}

	IEnumerator BeginScroll(float distance) {
		isScrolling = true;
		//you need these because of how the pivots and anchors are configured
		var adjusted = distance * (switchDirectionDebug? 1f : -1f );
		
		

		var targetPos = scrollRect.anchoredPosition + (horizontal?Vector2.right:Vector2.up) * (adjusted);
		
		// Time-scale independent, so menus still scroll while the game is paused.
		var tween = scrollRect.ZKanchoredPositionTo(targetPos,scrollTime).setEaseType(ease).setIsTimeScaleIndependent();
		tween.start();

		while (tween.isRunning()) {
			yield return null;
		}
		
		isScrolling = false;
		// Arrows are refreshed right away so they match the final position.
		Arrows();
	}

	bool AButtonIsSelected() {
		if (buttons == null) {
			return false;
		}
		for (int i = 0; i < buttons.Length; i++) {

			if (buttons[i]==null) {
				continue;
			}
			if (ES().currentSelectedGameObject == buttons[i].gameObject) {
        		
        		return true;
      		}
		}
		return false;
	}



	EventSystem es;
	/// <summary>
	/// The EventSystem is looked up once and cached. If none exists, this searches again on every
	/// call.
	/// </summary>
	EventSystem ES() {
		if (es==null)
			es = FindObjectOfType<EventSystem>();
		return es;
	}
}
