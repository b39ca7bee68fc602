/*
 * Three unlock conditions numbered 0 to 2: Distance, Date, Special.
 */
using UnityEngine;

public enum UnlockCondition {
	Distance,
	Date,
	Special,
}
