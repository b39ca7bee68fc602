/// <summary>
/// Four log levels numbered 0 to 3, rising from VERBOSE to ERROR.
/// </summary>
public enum GPLogLevel  {
	VERBOSE,
	INFO,
	WARNING,
	ERROR
}
