/// <summary>
/// Three rarity levels: common is zero, uncommon one and rare two.
/// </summary>
public enum OobletRarity
{
	common,
	uncommon,
	rare
}
