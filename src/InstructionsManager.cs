/*
 * Builds an instructions panel's text: a title set directly and a body built up line by line,
 * re-wrapped to the stored line length after every change. The dismiss handler hides the panel's
 * own object.
 */
using UnityEngine;

public class InstructionsManager : MonoBehaviour {

    public GameObject titleLabelObj = null;
    public GameObject contentLabelObj = null;

    private int maxLineLength;

    string contentFullString;

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
    }

    private void UpdateContentLabel()
    {
        contentLabelObj.GetComponent<CYVEVEXLabelHelper>().SetWrappedUnicodeText(contentFullString, maxLineLength, false);
    }

    public void SetMaxLineLength(int length)
    {
        maxLineLength = length;
    }

    public void SetTitle(string title)
    {
        titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(title);
    }

    public void RestContent()
    {
        contentFullString = "";
        UpdateContentLabel();
    }

    public void AddContentLine(string lineStr)
    {
        // Each line gets a blank-line separator, and the whole string is re-wrapped. maxLineLength
        // stays 0 until SetMaxLineLength is called, so set it before adding lines.
        contentFullString += (lineStr + " \n \t \n ");
        UpdateContentLabel();
    }
    public void InstructionsDismissButtonTapped()
    {
        gameObject.SetActive(false);
    }

}
