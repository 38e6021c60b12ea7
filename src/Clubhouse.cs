/// <summary>
/// Defines five clubhouse values; none is zero, so default(Clubhouse) yields none.
/// </summary>
public enum Clubhouse
{
	none,
	mossprouts,
	frunbuns,
	peaksnubs,
	mimpins
}
