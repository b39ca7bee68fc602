/// <summary>
/// Four size options with explicit codes 0 through 3, standard last.
/// </summary>
public enum AN_PlusBtnSize {

	SIZE_SMALL		= 0,
	SIZE_MEDIUM		= 1,
	SIZE_TALL		= 2,
	SIZE_STANDARD 	= 3
}
