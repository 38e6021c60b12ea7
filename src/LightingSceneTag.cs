/// <summary>
/// Nine lighting scene tags; defaultOutdoors is zero and so the default value.
/// </summary>
public enum LightingSceneTag
{
	defaultOutdoors,
	interior,
	mamoonia,
	spooky,
	pink,
	snowy,
	color,
	vampireBento,
	newNullwhere
}
