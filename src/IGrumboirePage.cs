/// <summary>
/// Implementers return a UILibrary.GrumboirePage value from their single PageOfGrumboire method.
/// </summary>
public interface IGrumboirePage
{
	UILibrary.GrumboirePage PageOfGrumboire();
}
