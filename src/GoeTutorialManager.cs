/// <summary>
/// Tutorial steps named by what they show.
/// </summary>
public static class GoeTutorialManager
{
	public static class TutorialsNoDefine
	{
		/// <summary>
		/// The steps before it are the first battles' tutorials, up to the battle result.
		/// </summary>
		public const NorvaLix.TutorialsType2 TtrialsResultWindow = NorvaLix.TutorialsType2.SlotRun;
	}
}
