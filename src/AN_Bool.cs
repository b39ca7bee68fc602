/// <summary>
/// Two-valued enum holding a yes or no answer.
/// </summary>
public enum AN_Bool
{
	Yes,
	No
}
