/*
 * Animates a RectTransform's size and tilt from the scales of two spawned driver objects, while
 * easing its base size toward a target.
 */
using UnityEngine;

public class WobbleDriver : MonoBehaviour
{
	GameObject wobbleDriver, wobbleDriver2;
	public RectTransform rt;
	Vector2 targetDims;
	Vector2 currentDims;
	public Vector2 offsetDims;
	public float rot = 1f;
	/// <summary>
	/// Lets an OverrideDims call made before Start stop Start from resetting the size to sizeDelta.
	/// </summary>
	bool dimsOverriden;

	void Start()
	{
		if (!dimsOverriden)
		{
			currentDims = rt.sizeDelta;
			targetDims = rt.sizeDelta;
		}
		InstWobbleDrivers();
	}

	void InstWobbleDrivers()
	{
		wobbleDriver = (wobbleDriver == null) ? Instantiate(GraphicsLibrary.Get().wobbleDriverPrefab) : wobbleDriver;
		wobbleDriver2 = (wobbleDriver2 == null) ? Instantiate(GraphicsLibrary.Get().wobbleDriverPrefab2) : wobbleDriver2;
	}

	void Update()
	{
		if (wobbleDriver == null || wobbleDriver2 == null)
		{
			InstWobbleDrivers();
		}

		currentDims = Vector2.Lerp(currentDims, targetDims, Time.unscaledDeltaTime * 10);
		rt.sizeDelta =  currentDims +  offsetDims * wobbleDriver.transform.localScale.x;
		// A driver x scale of 0.9 with rot 1 tilts the rect by 0.1 degrees.
		rt.localEulerAngles = new Vector3(0, 0, (1f-wobbleDriver2.transform.localScale.x) * rot);
	}

	public void OverrideDims(Vector2 dims)
	{
		if (!dimsOverriden)
		{
			// Only the first override snaps to the new size; later ones ease toward it through
			// Update.
			currentDims = dims;
		}
		targetDims = dims;
		dimsOverriden = true;
	}
}
