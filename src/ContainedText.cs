/*
 * Resizes a RectTransform along one axis to fit the rendered size of a TextMeshPro label, either
 * when SetText is called or once after the refresh flag is set.
 */
using TMPro;
using UnityEngine;

public class ContainedText : MonoBehaviour
{
	public void SetText(string text)
	{
		this.textComponent.text = text;
		// Forces TMP to regenerate the mesh now, so renderedWidth and renderedHeight reflect the
		// new text rather than the previous one.
		this.textComponent.ForceMeshUpdate();
		float num = this.vertical ? this.textComponent.renderedHeight : this.textComponent.renderedWidth;
		Vector2 sizeDelta = this.container.sizeDelta;
		if (this.vertical)
		{
			// Example: rendered height 40, multiplier 1.5 and padding 10 give 70; an empty string
			// gives 0, which the minimum below can still raise.
			sizeDelta.y = ((text == "") ? 0f : (num * this.textWidthMultiplier + this.padding));
			if (this.minimumDimension != -1 && sizeDelta.y <= (float)this.minimumDimension)
			{
				sizeDelta.y = (float)this.minimumDimension;
			}
		}
		else
		{
			sizeDelta.x = ((text == "") ? 0f : (num * this.textWidthMultiplier + this.padding));
			if (this.minimumDimension != -1 && sizeDelta.x <= (float)this.minimumDimension)
			{
				sizeDelta.x = (float)this.minimumDimension;
			}
		}
		this.container.sizeDelta = sizeDelta;
	}

	public void Update()
	{
		if (this.refresh)
		{
			this.refresh = false;
			this.SetText(this.textComponent.text);
		}
	}

	public TMP_Text textComponent;

	public RectTransform container;

	public int minimumDimension = -1;

	public float textWidthMultiplier;

	public float padding;

	public bool refresh;

	public bool vertical;
}
