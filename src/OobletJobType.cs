/// <summary>
/// Fifteen job types, numbered from none at zero to fill at fourteen.
/// </summary>
public enum OobletJobType
{
	none,
	dance,
	goToCoop,
	wander,
	sleep,
	weed,
	water,
	smash,
	harvest,
	goOutside,
	plant,
	till,
	process,
	process_wait,
	fill
}
