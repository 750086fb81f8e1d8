/// <summary>
/// What the memorize speed (1 slowest to 30 fastest) turns on: the buffer revision size, the page
/// revisions and the time a page takes.
/// </summary>
public static class MemorizeSpeedManager
{
	/// <summary>
	/// 1 means no buffer revision; 30 gives 1 and 1 gives 5.
	/// </summary>
	public static int GetInitialBufferCountAccordingToMemorizeSpeed(int speed)
	{
		return 1 + (30 - speed) / 6;
	}

	public static bool IsLastAyahRevisionEnabled(int speed)
	{
		return speed <= 10;
	}

	public static bool IsQuarterPageRevisionEnabled(int speed)
	{
		return speed <= 20;
	}

	public static bool IsHalfPageRevisionEnabled(int speed)
	{
		return speed <= 25;
	}

	/// <summary>
	/// Minutes a page takes at the current user's speed, rounded up.
	/// </summary>
	public static int GetMemorizeTimeForCurrentSpeed()
	{
		int speed = GameManager.Instance().currentUserInfo.GetMemorizeSpeed();
		return (60 + speed - 1) / speed;
	}
}
