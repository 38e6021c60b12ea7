/// <summary>
/// Five quest types, from itemHave at zero to gotsaplopOrder at four.
/// </summary>
public enum QuestType
{
	itemHave,
	itemFetch,
	unused,
	doThing,
	gotsaplopOrder
}
