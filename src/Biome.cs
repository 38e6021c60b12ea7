/// <summary>
/// Names seven biome values; each underlying int follows declaration order from zero.
/// </summary>
public enum Biome
{
	badgetown,
	portForward,
	mamoonia,
	nullwhere,
	forceSpecificSpecies,
	elswair,
	wildlands
}
