/*
 * Passes title text to the CYVEVEXLabelHelper on titleLabelObj, either as given or word-wrapped
 * with keepDiacritics false, and shows or hides the button's own object.
 */
using UnityEngine;

/// <summary>
/// A button whose title is an Arabic label.
/// </summary>
public class CYVEVEXButtonHelper : MonoBehaviour {

	public GameObject titleLabelObj;

	public void SetTitleUnicodeText(string text) {
		titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(text);
	}

	public void SetWrappedTitleUnicodeText(string text, int maxLineLength) {
		titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetWrappedUnicodeText(text, maxLineLength, false);
	}

	public void SetVisible(bool visible) {
		gameObject.SetActive(visible);
	}
}
