using UnityEngine;

public enum GameButtons {

	//Main input buttons
	Confirm, Cancel,

	//Alternate buttons for additional inputs
	AltX, AltY,

	Pause,

	//Useful for getting select from a group of buttons
	MAX,

	/// <summary>
	/// AllAny is 6, after MAX (5), so loops up to MAX never include it.
	/// </summary>
	AllAny

}
