/*
 * Exposes the version number as a compile-time string constant.
 */
using UnityEngine;

public static class Version {
	public const string VersionNumber = "2.1";
}
