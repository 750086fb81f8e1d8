/*
 * Holds references to one navigation button's title, two level labels and the dark and bright
 * background images for each level. FillGUI writes an item's title and both levels as whole
 * percentages.
 */
using UnityEngine;

public class MemorizeNavItemButtonManager : MonoBehaviour {

	public GameObject titleButton;
	public GameObject memorizeLevelValueLabel;
	public GameObject understandingLevelValueLabel;
	public GameObject memorizeLevelDarkBgImageObj;
	public GameObject memorizeLevelBrightBgImageObj;
	public GameObject understandLevelDarkBgImageObj;
	public GameObject understandLevelBrightBgImageObj;

	void Start () {	

	}
	
	void Update () {	
	
	}

	public void FillGUI(MemorizeNavigationItem memNavItem) {

		titleButton.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(memNavItem.Title);
		// Levels are fractions; multiplying by 100 and casting to int truncates, so 0.876 shows as
		// 87%.
		memorizeLevelValueLabel.GetComponent<UnityEngine.UI.Text>().text = 
			System.Convert.ToString((int)(memNavItem.MemorizeLevel * 100.0f)) + "%";
		understandingLevelValueLabel.GetComponent<UnityEngine.UI.Text>().text = 
			System.Convert.ToString((int)(memNavItem.UnderstandingLevel * 100.0f)) + "%";
	}
}
