/// <summary>
/// Two gender values coded 1 and 2, so zero has no name.
/// </summary>
public enum FB_Gender {
	Male = 1,
	Female = 2
}
