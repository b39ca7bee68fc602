using UnityEngine;

//multiplayer : time limit, survival, destruction, all in
//							dist limit, survival, destruction, all in
public enum GameMode {
	//No game mode
	None = -1,

	//Single player mode
	SinglePlayer = 0,

	//Multiplayer modes
	MPTimeLimit = 1,
	MPDistanceLimit = 2,

	MPSurvival = 3,
	MPSurvivalDestruction = 4,

	MPAllIn = 5,
	/// <summary>
	/// MAX of 7 counts modes 0 to 6; raise it when a mode is added.
	/// </summary>
	MPAllInDestruction = 6,

	//Store max enum as version/os numb;ers will change if this is added
	MAX=7
}
