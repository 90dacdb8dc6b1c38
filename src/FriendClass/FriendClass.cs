/*
 * Data holders for a friend's account ID and name plus linked Twitter and Facebook identities,
 * with fields starting empty rather than null.
 */
namespace FriendClass
{
	public class cTwitter
	{
		public string ID = string.Empty;

		public string Name = string.Empty;

		public string ScreenName = string.Empty;
	}

	public class cFaceBook
	{
		public string ID = string.Empty;

		public string Name = string.Empty;
	}

	public class FriendStr
	{
		public string AccountID = string.Empty;

		public string AccountName = string.Empty;

		public cTwitter Twitter = new cTwitter();

		public cFaceBook FaceBook = new cFaceBook();
	}
}
