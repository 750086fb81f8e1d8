using System;

/// <summary>
/// What the memorize screen shows; several at once.
/// </summary>
[Flags]
public enum MemorizeShowState
{
	ShowAyahText = 1,
	ShowChoicesAndAnswer = 2,
	ShowPreviousAyahText = 4
}

/// <summary>
/// The memorize session's phases, kept on a stack with the first-time phase at the bottom.
/// </summary>
public enum MemorizePhase
{
	MemorizePhaseFirstTime,
	MemorizePhaseLastAyahRevision,
	MemorizePhaseBufferRevision,
	MemorizePhaseQPageRevision,
	MemorizePhaseHPageRevision,
	MemorizePhaseFullPageRevision,
	MemorizePhaseQHizbRevision
}
