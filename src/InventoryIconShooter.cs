/*
 * Flies an icon across a canvas. A Go method fixes the start and end points, sizes the sprite and
 * starts a coroutine. Update then advances one progress value each frame, and that value drives
 * the scale curve, the position curve and a spin of the root. When progress reaches 1, the
 * coroutine destroys the whole object. Call SetSpeed before any Go method, because speed is fixed
 * from globalVel when the flight starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryIconShooter : MonoBehaviour
{
	/// <summary>
	/// Flight progress from 0; reaching 1 ends the flight and leads to destruction.
	/// </summary>
	private float value;
	private float speed;
	public float globalVel = 1.7f;
	public AnimationCurve scaleCurve;
	public AnimationCurve positionCurve;
	private RectTransform root;
	private Vector3 startPosition;
	private Vector3 endPosition;
	private bool go;
	private float euler;
	public float rotSpeed;
	public Canvas cvs;

	public void Go(Image icn, Vector3 toPos)
	{
		go = true;
		// Animates the icon's parent rather than the icon, so the parent is what moves, scales and
		// spins.
		root = (RectTransform)icn.transform.parent;
		startPosition = icn.transform.position;
		endPosition = toPos;
		HelperMonkey.I().SpriteSizeClamped(icn, 80);

		// Progress gains speed per second, so the flight lasts distance / globalVel seconds: a
		// distance of 3.4 at the default 1.7 gives 0.5 per second, two seconds in all.
		speed = globalVel / Vector3.Distance(startPosition, endPosition);
		StartCoroutine(DestroyWhenDone());
	}

	void Update()
	{
		if (!go)
			return;
		// Unscaled time keeps the flight running while the game is paused or slowed; speed is set
		// by Go, Go_New and GoWorldPosition when the flight starts.
		value += Time.unscaledDeltaTime * speed;
		AnimateScale(value);
		AnimatePosition(value);

		euler += Time.unscaledDeltaTime * rotSpeed;

		root.transform.localEulerAngles = new Vector3(0, 0, euler);
	}

	public void SetSpeed(float vel, float rot)
	{
		globalVel = vel;
		rotSpeed = rot;
	}

	/// <summary>
	/// Converts either point from world to screen position when its flag is set; Go_New reads these
	/// stored points, so this must run before it.
	/// </summary>
	public void SetPositions(Vector3 from, bool from_world, Vector3 to, bool to_world)
	{
		startPosition = from;
		endPosition = to;

		if (to_world)
		{
			endPosition = UIManager.I().ScreenPosition(endPosition, false, cvs);
		}
		if (from_world)
		{
			startPosition = UIManager.I().ScreenPosition(startPosition, false, cvs);
		}
	}

	public void Go_New(Sprite image, bool reverse)
	{
		go = true;

		root = (RectTransform)transform.Find("root");
		Image img = root.GetComponentInChildren<Image>();
		img.sprite = image;
		HelperMonkey.I().SpriteSizeClamped(img, 80);

		if (reverse)
		{
			Vector3 start = startPosition;
			startPosition = endPosition;
			endPosition = start;
		}

		speed = globalVel / Vector3.Distance(startPosition, endPosition);
		StartCoroutine(DestroyWhenDone());
	}

	public void GoWorldPosition(Sprite image, Vector3 from_world, bool override_to, Vector3 to_screen, bool reverse)
	{
		go = true;

		root = (RectTransform)transform.Find("root");
		Image img = root.GetComponentInChildren<Image>();
		img.sprite = image;
		HelperMonkey.I().SpriteSizeClamped(img, 80);

		startPosition = UIManager.I().ScreenPosition(from_world, false, cvs);
		// Default target is the bottom centre, 3% up: on a 1920x1080 screen, (960, 32.4).
		endPosition = override_to ? to_screen : new Vector3(Screen.width * .5f, Screen.height * .03f, 0);

		if (reverse)
		{
			Vector3 start = startPosition;
			startPosition = endPosition;
			endPosition = start;
		}

		speed = globalVel / Vector3.Distance(startPosition, endPosition);
		StartCoroutine(DestroyWhenDone());
	}

	IEnumerator DestroyWhenDone()
	{
		// Rechecked every frame after Update, so the object is destroyed on the frame progress
		// first reaches 1.
		while (value < 1.0f)
		{
			yield return null;
		}

		UnityEngine.Object.Destroy(this.gameObject);
	}

	public bool Finished()
	{
		if (value >= 1.0f)
			return true;
		return false;
	}

	private void AnimateScale(float v)
	{
		float s = scaleCurve.Evaluate(v);

		root.localScale = Vector3.one * s;
	}

	private void AnimatePosition(float v)
	{
		float s = positionCurve.Evaluate(v);
		// Unclamped, so curve values above 1 or below 0 carry the icon past either end point.
		root.anchoredPosition = Vector3.LerpUnclamped(startPosition, endPosition, s);
	}
}
