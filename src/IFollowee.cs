/// <summary>
/// Contract whose implementers supply FetchTarget, which receives a FollowBaby argument.
/// </summary>
public interface IFollowee
{
	void FetchTarget(FollowBaby f);
}
