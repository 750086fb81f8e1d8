/// <summary>
/// The exercise the PostMemorize scene runs.
/// </summary>
public enum PostMemorizeType
{
	MemorizeTest,
	UnderstandTest,
	Listening
}
