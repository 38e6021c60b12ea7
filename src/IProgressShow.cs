/// <summary>
/// Single-method contract whose GetProgress returns a float to the caller.
/// </summary>
public interface IProgressShow
{
	float GetProgress();
}
