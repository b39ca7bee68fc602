/// <summary>
/// Four social providers coded 1 to 4, so zero has no name.
/// </summary>
public enum AN_SoomlaSocialProvider {
	FACEBOOK 		= 1,	
	TWITTER			= 2,
	GOOGLE 			= 3,
	INSTAGRAM       = 4,
}
