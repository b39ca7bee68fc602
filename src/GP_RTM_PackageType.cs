/// <summary>
/// Two package delivery kinds in upper case, RELIABLE 0 and UNRELIABLE 1.
/// </summary>
public enum GP_RTM_PackageType {
	RELIABLE,
	UNRELIABLE
}
