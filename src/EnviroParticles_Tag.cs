/// <summary>
/// Ten environment particle tags, numbered zero through nine in declaration order.
/// </summary>
public enum EnviroParticles_Tag
{
	rain,
	fireflies,
	snow,
	lightning,
	spookyFireflies,
	stormyRain,
	interiorRain,
	interiorStormyRain,
	gleamyRain,
	gleamyAir
}
