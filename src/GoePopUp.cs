/// <summary>
/// Help pages opened by the tutorials. A tutorial's help page is 1000 + its TutorialsType2 number.
/// </summary>
public static class GoePopUp
{
	public enum HELP_CONTENTS
	{
		PET_CHANGE	= 1000 + NorvaLix.TutorialsType2.Supporter,			// サポーター説明
		PET_UPGRADE	= 1000 + NorvaLix.TutorialsType2.SupporterUpGrade,	// サポーター強化
	}
}
