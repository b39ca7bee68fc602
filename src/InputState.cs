using UnityEngine;

/// <summary>
/// None is 0, so a default-initialised state reads as no input.
/// </summary>
public enum InputState {
	None,		//Not being toucehd/clicked
	Pressed,	//Just pressed
	Held,		//Still being held/clicked
	Released,	//Just released
	DoubleTap,  //Double tapped at exactly at same spot (xx seconds apart)
}
