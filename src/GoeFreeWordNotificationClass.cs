/// <summary>
/// Plain data holder for one notification: title, text, time and an integer parameter.
/// </summary>
public class GoeFreeWordNotificationClass {
	public string title;
	public string text;
	public string time;
	public int param;
}
