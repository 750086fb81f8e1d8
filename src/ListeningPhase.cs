/// <summary>
/// Where the listening exercise is: an aya's first play, its repeats, or the replay of the block
/// of ayas before it.
/// </summary>
public enum ListeningPhase
{
	FirstTime,
	CurrentAyaRepeat,
	ConsecutiveAyaRepeat
}
