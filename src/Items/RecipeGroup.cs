/*
 * Places the five-value RecipeGroup enum, with notApplicable at zero, in Items.
 */
namespace Items
{
	public enum RecipeGroup
	{
		notApplicable,
		fabricuter,
		hotplate,
		crunchster,
		swooshler
	}
}
