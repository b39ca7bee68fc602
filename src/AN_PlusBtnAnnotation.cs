/// <summary>
/// Three annotation styles coded 0 to 2, with none as zero.
/// </summary>
public enum AN_PlusBtnAnnotation {

	ANNOTATION_NONE		= 0,
	ANNOTATION_BUBBLE	= 1,
	ANNOTATION_INLINE	= 2
}
