/// <summary>
/// Requires implementers to expose tap timing and tap count state as read-write properties.
/// </summary>
public interface IRepeatActionHelper
{
	float lastTap { get; set; }

	int tapRequirement { get; set; }

	int timesTapped { get; set; }

	float timesTapped_lerp { get; set; }
}
