/// <summary>
/// Twenty-seven display types; notDefined is zero, so an unassigned field of this type reads as
/// notDefined.
/// </summary>
public enum PurchaseDisplayType
{
	notDefined,
	mannequin,
	headgear,
	shoes,
	simple,
	seeds,
	onebyoneFurniture,
	bed,
	dresserOrTable,
	chair,
	armchair,
	sofa,
	chest,
	accessoryMannequin,
	cake,
	paint,
	wallpaper,
	flooring,
	decor,
	machine,
	hair,
	facialhair,
	hat,
	otug,
	potion,
	special_pail,
	special_meltilizer
}
