/// <summary>
/// Which end of the daily plan the PlanSelectSuraAya scene sets.
/// </summary>
public enum DailyPlanUserSelectingType
{
	UserSelectingStartSura,
	UserSelectingStartAya,
	UserSelectingEndSura,
	UserSelectingEndAya
}
