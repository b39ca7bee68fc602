/*
 * Three rebuild modes numbered 0 to 2, with RebuildAll last.
 */
using UnityEngine;

public enum RebuildMode {
	MoveLastVertices,
	PointAdded,
	RebuildAll,
}
