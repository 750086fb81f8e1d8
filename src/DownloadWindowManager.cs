/*
 * Sets the two lines of text on a download window, title and subtitle, through the
 * CYVEVEXLabelHelper on each assigned label object; the reciter settings screen calls these to
 * report download progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadWindowManager : MonoBehaviour
{
    public GameObject downloadTitleLabelObj;
    public GameObject downloadSubtitleLabelObj;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetDownloadTitle(string title)
    {
        downloadTitleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(title);
    }

    public void SetDownloadSubtitle(string subtitle)
    {
        downloadSubtitleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(subtitle);
    }

}
