/// <summary>
/// Sixteen item categories; none sits at thirteen, so default(OverallTag) is resource, not none.
/// </summary>
public enum OverallTag
{
	resource,
	oobletAccessory,
	oobletSeed,
	genericSeed,
	tool,
	clothing,
	unused,
	machine,
	rawFood,
	treabie,
	drink,
	unlock,
	recipe,
	none,
	blueprint,
	potion
}
