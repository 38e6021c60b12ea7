/// <summary>
/// Nineteen event chain types; normal is zero and thus the enum's default value.
/// </summary>
public enum EventChainType
{
	normal,
	nullwhere,
	townProjects,
	unused1,
	paxDemoA,
	paxDemoB,
	paxDemoC,
	portForward,
	newIntroA,
	newIntroB,
	newIntroC,
	newIntroD,
	mamoonia,
	colaA,
	colaB,
	colaC,
	colaD,
	newNullwhere,
	halloweenEvent
}
