/*
 * Nine screen positions laid out three per row, numbered 0 to 8.
 */
using UnityEngine;

public enum ScreenPosition {
	UpperLeft,		UpperMiddle,	UpperRight,
	Left,			Middle,			Right,
	LowerLeft,		LowerMiddle,	LowerRight,
}
