using UnityEngine;

/// <summary>
/// Random is -1; real themes run 0 to 6, so MAX is 7.
/// </summary>
public enum Themes {
	Random = -1,

	Normal,
	Xmas,
	Xmas2015,
	AusDay,
	ChineseNY,
	Humble,
	Steam,

	MAX //Add new themes before MAX
}
