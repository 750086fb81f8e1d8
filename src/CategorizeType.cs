/// <summary>
/// How the navigation items divide the Quran.
/// </summary>
public enum CategorizeType
{
	ByDailyPlan,
	BySura,
	ByPage,
	ByQuarterHizb,
	ByHalfHizb,
	ByHizb,
	ByJuz
}
