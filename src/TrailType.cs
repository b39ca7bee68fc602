using UnityEngine;

/// <summary>
/// Random is -1; ThreeLine 0 to Chainlink 9 give MAX a value of 10.
/// </summary>
public enum TrailType {
	Random = -1,

	ThreeLine,
	Double,
	Chunky,
	Scribble,
	Paws,
	Helix,
	Stars,
	Musical,
	Jellybean,
	Chainlink,

	MAX //Add new types before MAX
}
