using UnityEngine;

/// <summary>
/// The collection's skill preview: it plays a character's skill (NorvaLixManager's preview battle)
/// on a screen collider; a touch on the screen ends it and tells the owner (end target and method).
/// </summary>
public class GoeCollectionSkillPreview : MonoBehaviour
{
	public BoxCollider ScreenCollider;

	private GameObject endTarget = null;
	private string endFunction = string.Empty;

	/// <summary>
	/// スキルプレビュー開始
	/// </summary>
	public void Init(int job, int skillLevel, bool member, int weaponItemID, GameObject _endTarget, string _endFunction)
	{
		endTarget = _endTarget;
		endFunction = _endFunction;

		if (ScreenCollider != null) ScreenCollider.enabled = true;
		NorvaLixManager.Instance.StartSkillPreview(job, skillLevel, member, weaponItemID, ScreenCollider, NorvaLix.SkillPreviewType.COLLECTION);
		GoeSceneManager.Instance.UICamera2.SetActive(true);
	}

	/// <summary>
	/// A touch on the preview ends it (not before the preview has started).
	/// </summary>
	public void TouchSkillPreviewPause()
	{
		if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.InitSkillPreView == false) return;

		DestroySkillPreview();
		if (endTarget != null && !string.IsNullOrEmpty(endFunction))
		{
			endTarget.SendMessage(endFunction, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// スキルプレビュー終了
	/// </summary>
	public void DestroySkillPreview()
	{
		if (NorvaLixManager.Instance != null) NorvaLixManager.Instance.DestroyBattle(true);
		GoeSceneManager.Instance.UICamera2.SetActive(false);
		Destroy(gameObject);
	}
}
