/*
 * Shows value/maxValue as a fraction (valueAsDecimal) on meterImg, either as fillAmount or by
 * scaling fullSize in width or height. Each Update eases the fraction toward its target with Lerp
 * or MoveTowards when lerpSpeed is above 0.01, and snaps to it otherwise. The fraction can be
 * clamped to 0..1, is colored from the colors gradient, and can drive an overlay alpha, a rotation
 * and a ticking sound's pitch. HardSet jumps straight to the value with no easing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LinearMeter : MonoBehaviour {

	public float value;
	public float maxValue;
	public Color[] colors;
	public Image meterImg;

	Vector3 scale;
	[System.NonSerialized]
	public float valueAsDecimal;
	public float lerpSpeed = 0f;

	public bool sound;
	public bool rotateToMatch;
	public float eulerOffset;

	public bool controlWidthInstead;
	public bool butActuallyHeight;
	public Vector2 fullSize;

	public enum LerpType {lerp,linearMove}
	public LerpType lerpType = LerpType.lerp;

	//besides the actual lerp speed which is always enabled, you tell it not to go over or below 1
	public bool clamp;

	public Image gradientOverlayIfApplicable;
	public const bool doWhiteWhenLerping = true;
	public Color gradientColor;

	AudioSource clp;

	public float overlayWhite;

	

	

	// Use this for initialization
	public void Awake () {
		gradientColor = gradientOverlayIfApplicable == null ? Color.black : gradientOverlayIfApplicable . color;
	}
	
	public void SetValues (float v, float mv) {
		this.value = v;
		this.maxValue = mv;
	}

	//if theres a sound yknow who cares 
	void OnDestroy() {
		if (clp != null) {
			clp.Stop();
			Destroy(clp);
			clp = null;
		}
	}

	public void HardSet(float v, float mv = 1f) {
		this.value = v;
		this.maxValue = mv;
		this.valueAsDecimal = v/mv;

		if (clamp) {
				valueAsDecimal = Mathf.Clamp(valueAsDecimal,0f,1f);
			}
		SetFill();
		
	}

	public bool IsChanging() {
		// Returns true while the displayed fraction is more than 0.05 away from its target.
		return (Mathf.Abs(valueAsDecimal - (value/maxValue)) > .05f);
	}

	void SetAudioSrc(AudioSource obj) {
		this.clp = obj;
	}

	void Update() {
		if (clp!=null) {
			// Pitch runs from 2 at an empty meter to 4 at a full one.
			clp.pitch = 2f + 2f * valueAsDecimal;
		}
		NewScrollingText.PlayAudio(sound, clp, SetAudioSrc, AudioLibrary.Get().ticktick);
		if (lerpSpeed > .01f) {
			valueAsDecimal = lerpType == LerpType.lerp? Mathf.Lerp(valueAsDecimal,value/maxValue, Time.unscaledDeltaTime * lerpSpeed) : Mathf.MoveTowards(valueAsDecimal,value/maxValue, Time.unscaledDeltaTime * lerpSpeed);
		}else {
			valueAsDecimal = value/maxValue;
		}

		


		if (gradientOverlayIfApplicable != null) {
			// The alpha uses the fraction before the clamp below is applied.
			gradientColor.a = valueAsDecimal;
			gradientOverlayIfApplicable.color=gradientColor;
		}

		if (clamp) {
				valueAsDecimal = Mathf.Clamp(valueAsDecimal,0f,1f);
			}
		SetColor();

		if (controlWidthInstead)
			SetWidth();
		else
			SetFill();
		if (rotateToMatch) {
			// A full meter turns the object half a turn, 180 degrees, past eulerOffset.
			transform . localEulerAngles = new Vector3(0f,0f,eulerOffset + valueAsDecimal * 360f * .5f);
		}

		
	}

	public void SetWidth() {
		if (!butActuallyHeight)
		meterImg . rectTransform . sizeDelta  = new Vector2(fullSize.x * valueAsDecimal , fullSize.y);
		else
		meterImg . rectTransform . sizeDelta  = new Vector2(fullSize.x , fullSize.y * valueAsDecimal);
	}
	public void SetFill() {
		meterImg . fillAmount =  valueAsDecimal;
	}

	void SetColor() {
		float lerpy;
		// Example: with 3 colors and a fraction of 0.75, canvasC is 1.5, so floor is 1 and lerpy
		// is 0.5, halfway between colors[1] and colors[2]. At least two colors are needed for
		// floorUp to be a valid index.
		float canvasC = Mathf.Clamp (valueAsDecimal,0f,1f) * (colors.Length-1);
		int floor = Mathf.FloorToInt(canvasC);
		// A full meter gives canvasC 2, which here becomes floor 1 with lerpy 1, which is exactly
		// the last color.
		if (floor > colors.Length-2) {
			floor = colors.Length-2;
			lerpy = 1f;
		} else {
			
			lerpy = canvasC % 1f;
		}
		int floorUp = floor + 1;

		Color c = Color.Lerp(colors[floor], colors[floorUp],lerpy );
		meterImg.color = Color.Lerp(c, Color.white, overlayWhite);
	}
}
