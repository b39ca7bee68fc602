/*
 * Eighteen achievement identifiers numbered implicitly from zero, so MiniSprint is 0 and Slalom is
 * 17.
 */
using UnityEngine;

public enum Achievements {
	//Normal play achievements
	MiniSprint,
	Sprint,
	MegaSprint,
	InsaneSprint,
	LineWhisperer,
	WinAtLife,
	Walk500Miles,
	NothingsGonnaStopMe,
	SeriouslyAddicted,
	WorthIt,
	NoHands,
	LockTheDoor,
	KindaClingy,
	TooClingy,
	FullyNoded,
	Overnoded,
	WatchOut,
	Slalom,
}
