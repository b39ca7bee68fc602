/// <summary>
/// Four connection states numbered 0 to 3, from unconfigured to connected.
/// </summary>
public enum GPConnectionState  {
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}
