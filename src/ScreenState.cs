/*
 * Four screen states numbered 0 to 3, from Opening to Closed.
 */
using UnityEngine;

public enum ScreenState {
	Opening,
	Open,
	Closing,
	Closed
}
