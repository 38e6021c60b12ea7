/// <summary>
/// Five ISO 639-1 language codes, numbered zero upward: en, fr, it, de, es.
/// </summary>
public enum LocLang
{
	en,
	fr,
	it,
	de,
	es
}
