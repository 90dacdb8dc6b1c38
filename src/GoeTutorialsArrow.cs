using UnityEngine;

/// <summary>
/// The tutorial guide arrow: one sprite moved to the tapped spot, drawn with the sprite of the
/// arrow kind asked for.
/// </summary>
public class GoeTutorialsArrow : MonoBehaviour
{
	/// <summary>
	/// Arrow kinds; each is the index of its sprite name in ArrowSpriteName.
	/// </summary>
	public enum ARROW_TYPE
	{
		LEFT,							// 左向き
		RIGHT,							// 右向き
		ARROW_R,						// 右矢印
		WEAPON_SELECT,					// 武器選択
		ACCSE_SELECT,					// 装飾品選択
		CLASS_CHANGE_BA_MAIN_COLOR,		// 転職ボタン
		TOUCH_DOUBLE,					// ダブルタップ
		TOUCH_SCROLL,					// スクロール
	}

	public UISprite Arrow;

	/// <summary>
	/// Sprite name for each ARROW_TYPE, in the enum's order.
	/// </summary>
	public string[] ArrowSpriteName;

	/// <summary>
	/// 矢印表示
	/// </summary>
	public void SetArrow(ARROW_TYPE type, Vector3 pos)
	{
		if (Arrow == null) return;

		if (ArrowSpriteName != null && (int)type < ArrowSpriteName.Length)
		{
			Arrow.spriteName = ArrowSpriteName[(int)type];
		}
		transform.localPosition = pos;
		Arrow.enabled = true;
	}

	/// <summary>
	/// 矢印非表示
	/// </summary>
	public void DisabledArrow()
	{
		if (Arrow == null) return;

		Arrow.enabled = false;
	}
}
