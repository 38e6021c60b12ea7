/// <summary>
/// Three-member contract: act on a PlayerInteraction, report availability, supply header strings.
/// </summary>
public interface IInteractable
{
	void DetermineAction(PlayerInteraction i);

	bool CanBeInteractedWith();

	string[] FetchHeaders();
}
