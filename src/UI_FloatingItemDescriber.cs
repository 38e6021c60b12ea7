using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Tooltip that follows a transform each frame and stays clear of the bottom of the screen.
/// </summary>
public class UI_FloatingItemDescriber : UI_Panel, IRecordInstance
{
	public static UI_FloatingItemDescriber instance;
	public Transform root;
	public UI_SimpleItemDescriber describer;

	public void RecordInstance()
	{
		instance = this;
	}

	Transform cachedHk;
	/// <summary>
	/// Setters return this so calls can be chained.
	/// </summary>
	public UI_FloatingItemDescriber Position(Transform hk)
	{
		cachedHk = hk;
		Pos(hk);
		return this;
	}

	public UI_FloatingItemDescriber Mode_None()
    {
		describer.Mode_None();
		return this;
    }

	public UI_FloatingItemDescriber Mode_Inventory()
	{
		describer.Mode_Inventory();
		return this;
	}

	public UI_FloatingItemDescriber Mode_Slurry()
    {
		describer.Mode_Slurry();
		return this;
    }

	public static void CloseIfInstanced(bool instant = true)
    {
		// Does nothing if there's no instance or it is already closing.
		if (instance == null || instance.closing) return;

		if (instant)
			instance.BeginInstantClose();
		else
			instance.BeginClose();
    }

	void Update()
    {
		if (cachedHk != null)
        {
			Pos(cachedHk);
        }
    }

	private void Pos(Transform hk)
    {
		// In situations like Slurry, target is not behind any UI
		root.position = hk.position;

		// clamp bottom
		// remove edge nonsense
		root.localPosition = new Vector3(root.localPosition.x, root.localPosition.y, 0f);

		// bottom of rect, based on tooltip height
		float stopY = -950;

		// use tooltip till height as marker for how many more units we need to lock at, up to drop
		float tillTip = describer.GetComponent<RectTransform>().sizeDelta.y;
		stopY += tillTip;

		RectTransform rt = root as RectTransform;
		float desiredY = rt.anchoredPosition.y;

		bool lineHide = false;
		// clamp y to stop at stopY
		if (desiredY < stopY)
		{
			// When clamped, the pointer line is hidden, since it would no longer reach the target.
			lineHide = true;
			desiredY = stopY;
		}

		root.Find("line").gameObject.SetActive(!lineHide);

		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, desiredY);
	}

    public void DescribeThis(CollectableItem itm)
    {
		// A null item or an empty description hides the background images, but the describer still
		// renders.
		bool hide = itm == null || itm.GetDescription() == "";
        
        // ignore hide == initing, don't deal with that
        (describer.transform.parent.GetComponent<Image>()).enabled = !hide;
        (describer.transform.parent.Find("bg").GetComponent<Image>()).enabled = !hide;

		describer.RenderDescription_Generic(itm);
    }

	public void CustomDescription(string description, string header, OverallTag tag)
    {
		describer.CustomDescription(description, header, tag);
    }
}
