/*
 * Shows an aya number as three separate digit labels.
 */
using UnityEngine;

public class AyaDigitsPanelManager : MonoBehaviour {

	public GameObject digitLabel1, digitLabel2, digitLabel3;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void SetAyaNumber(int ayaNumber) {
		// The number is split into hundreds, tens and units, so 255 gives 2, 5, 5 and 7 gives 0,
		// 0, 7.
		int digit1 = ayaNumber/100;
		int digit2 = ((ayaNumber%100-ayaNumber%10)/10);
		int digit3 = ayaNumber%10;
		digitLabel1.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(System.Convert.ToString(digit1));
		digitLabel2.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(System.Convert.ToString(digit2));
		digitLabel3.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(System.Convert.ToString(digit3));
	}
}
