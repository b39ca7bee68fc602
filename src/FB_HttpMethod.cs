/// <summary>
/// Three HTTP verbs, implicitly coded GET 0, POST 1, DELETE 2.
/// </summary>
public enum FB_HttpMethod  {
		GET,
		POST,
		DELETE
}
