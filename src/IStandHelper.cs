/// <summary>
/// Two-method contract returning a MinMax stand distance and a StandRequirement.
/// </summary>
public interface IStandHelper
{
	NumberLibrary.MinMax GetStandDistance();

	PlayerInteraction.StandRequirement GetStandRequirement();
}
