/*
 * Two camera image formats, JPG coded 0 and PNG coded 1.
 */
using UnityEngine;

public enum AndroidCameraImageFormat  {
	JPG = 0,
	PNG = 1
}
