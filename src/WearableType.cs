/// <summary>
/// Seven wearable categories, from backpack at zero to hat at six.
/// </summary>
public enum WearableType
{
	backpack,
	wig,
	accessory,
	boots,
	top,
	bottoms,
	hat
}
