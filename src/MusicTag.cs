/// <summary>
/// Thirty-seven music tags numbered by position, from none at zero to tower at thirty-six;
/// inserting a member renumbers every later one.
/// </summary>
public enum MusicTag
{
	none,
	lovelyClickTheme,
	scienceProject,
	battleA,
	someKindaMenu,
	strangeBadgetown,
	cuteBadgetown,
	battleB,
	characterSelect,
	walkHome,
	cocoa,
	twinkleTown,
	battleC,
	battleD,
	cafe,
	charmSchool,
	classvswag,
	coolkids,
	fashion,
	battleE,
	arcade,
	vampireBento,
	pianoWaltz,
	townhall,
	minimalboy,
	wubbies,
	sunsetsStreamsCampfires,
	classy,
	mainTheme,
	danceTest,
	coolDanceBarn,
	field2,
	battleF,
	battleG,
	battleH,
	nullwhere,
	tower
}
