/*
 * Base for achievement progress checks: stores the target count, and its default check returns
 * empty text with a zero fraction.
 */
using UnityEngine;

public class GoeAchievementNumCheckFunction
{
	protected int need;
	
	public GoeAchievementNumCheckFunction(int _need)
	{
		need = _need;
	}
	#region 関数
	public virtual void AchivementNumCheck(out string num, out float per)
	{
		num = string.Empty;
		per = 0.0f;
	}
	#endregion 

}
