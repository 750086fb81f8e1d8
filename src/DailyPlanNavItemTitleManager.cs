/*
 * Holds references to the day, Hijri date and Gregorian date labels of one daily-plan date header.
 */
using UnityEngine;

public class DailyPlanNavItemTitleManager : MonoBehaviour {

	public GameObject dayLabelObj;
	public GameObject hijriDateLabelObj;
	public GameObject gregorianDateLabelObj;

	void Start () {	
	
	}

	void Update () {	
	
	}
}
