/// <summary>
/// A sura button's state on the reciter settings screen.
/// </summary>
public enum ReciterSuraDownloadStatus
{
	Normal,
	Selected,
	Downloaded
}
