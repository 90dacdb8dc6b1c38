/*
 * Finds the job's preset avatar and returns its status view parameters, or null when a manager,
 * the character data or the preset is missing.
 */
using UnityEngine;

public partial class GoeDynamicStatusManager
{
	/// <summary>
	/// 職種のアバターの表示調整: the BriterenAvatarStatusViewParam on that job's preset avatar.
	/// </summary>
	public BriterenAvatarStatusViewParam GetAvatarStatusViewData(int job)
	{
		NorvaLixManager bm = NorvaLixManager.Instance;
		if (bm == null || bm.bchara == null || GoeAvatarManager.Instance == null) {
			return null;
		}
		GameObject preset = GoeAvatarManager.Instance.GetPreset(bm.bchara.GetPresetFromJob(job));
		// Unity's bool test on the preset also treats a destroyed object as missing.
		return preset ? preset.GetComponent<BriterenAvatarStatusViewParam>() : null;
	}
}
