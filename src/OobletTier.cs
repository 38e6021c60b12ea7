/// <summary>
/// Seven tiers, from regions_auto at zero to badgetown_unlockE at six.
/// </summary>
public enum OobletTier
{
	regions_auto,
	badgetown_auto,
	badgetown_unlockA,
	badgetown_unlockB,
	badgetown_unlockC,
	badgetown_unlockD,
	badgetown_unlockE
}
