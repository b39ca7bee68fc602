/*
 * Character choices numbered from zero, with Random at -1 outside that range and MAX, here 32,
 * counting the real entries.
 */
using UnityEngine;

public enum Characters {
	Random = -1,

	Normal,
	
	Xmas2015SantaSki,
	Xmas2015Santa,
	Xmas2015Reindeer,

	Trucker,
	Sunhat,
	Arrow,
	Bowler,
	Cowboy,
	Bow,
	Paperbag,
	Pirate,
	HAL,
	Fez,
	FullMetal,
	Groucho,
	NerdGlasses,
	Prop,
	BunnyEars,
	Antlers,
	TrafficCone,
	Samus,
	OnePiece,
	Ketchum,
	Link,
	TopHat,
	TimHat,
	SuperSaiyan,
	Xmas ,
	Straya,
	Headcrab,
	Wheatly,
	MAX  //Add new characters before MAX
}
