using UnityEngine;

/// <summary>
/// DoNothing is 0, so an unset state means an inactive tutorial.
/// </summary>
public enum TutorialState {
	DoNothing,					//Tutorial is not acive right now
	Begin,
	InitialMessage,				//First message
	PostFirstHook,
	PostSecondHook,
	TutorialFinished,
}
