/*
 * Three lock states numbered 0 to 2, from Locked to Unlocked.
 */
using UnityEngine;

public enum LockState {
	Locked,
	Unlockable,
	Unlocked
}
