/// <summary>
/// ユーザーステータス定数
/// </summary>
public static class GoeUserStatus
{
	/// <summary>
	/// A tutorial's flag as GetTutorialsList(type) gives it.
	/// </summary>
	public enum TutorialFlag
	{
		UNREAD = 0,
		FINISH = 1,
	}
}
