/// <summary>
/// Three push notification backends, coded 0 to 2 in declared order.
/// </summary>
public enum AN_PushNotificationService {

	Google		= 0,
	OneSignal	= 1,
	Parse		= 2

}
