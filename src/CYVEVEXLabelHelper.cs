using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

/// <summary>
/// Sits beside a Text and writes Arabic into it in the shaped, visual form the Text draws, wrapping
/// by words and scaling the font by the user's font size factor.
/// </summary>
public class CYVEVEXLabelHelper : MonoBehaviour {

	/// <summary>
	/// Lines of the text last set.
	/// </summary>
	public int numLines;

	private int originalFontSize;

	void Awake() {
		originalFontSize = GetComponent<Text>().fontSize;
		UpdateFontSize();
	}

	public void SetUnicodeText(string text) {
		string[] lines = (text ?? "").Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			lines[i] = ArabicFixer.Fix(lines[i]);
		}
		numLines = lines.Length;
		GetComponent<Text>().text = string.Join("\n", lines);
	}

	/// <summary>
	/// Breaks the text between words into lines of at most maxLineLength characters; a longer word
	/// stands on a line of its own. Diacritics are kept only for Quran text.
	/// </summary>
	public void SetWrappedUnicodeText(string text, int maxLineLength, bool keepDiacritics) {
		if (!keepDiacritics) {
			text = AppUtility.normalizeText(text);
		}
		List<string> lines = new List<string>();
		foreach (string paragraph in (text ?? "").Split('\n')) {
			string line = "";
			foreach (string word in paragraph.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				if (line.Length > 0 && line.Length + 1 + word.Length > maxLineLength) {
					lines.Add(line);
					line = "";
				}
				line = (line.Length > 0) ? line + " " + word : word;
			}
			lines.Add(line);
		}
		SetUnicodeText(string.Join("\n", lines));
	}

	public void SetColor(Color color) {
		GetComponent<Text>().color = color;
	}

	public void UpdateFontSize() {
		DontHandleFontSize marker;
		if (!gameObject.TryGetComponent(out marker)) {
			GetComponent<Text>().fontSize = (int)(originalFontSize * GameManager.Instance().currentUserInfo.FontSizeFactor);
		}
	}
}
