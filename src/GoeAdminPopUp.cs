/*
 * Shows an administrator notice pop-up whose title and body come from text-table IDs. Numeric
 * placeholders are filled in before the opening tween plays; Awake starts it hidden, and the
 * enable and disable methods toggle its panels, colliders and object.
 */
using UnityEngine;

public class GoeAdminPopUp : MonoBehaviour {
	// ステージシーンマネージャー
	public GoeStageSelectManager sManager;
	// 対象のパネル
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	public TweenPosition tPosition;
	public UILabel Title;
	public UILabel Text;
 
	// Awake
	void Awake() {
		DisabledAdminPopUp();
	}

	// 有効化
	public void EnabledAdminPopUp() {
		// パネル有効化
		this.gameObject.SetActive(true);
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = true;
		}

		// コライダー有効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}
	}

	// 無効化
	public void DisabledAdminPopUp() {
		// パネル無効化
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = false;
		}

		// コライダー無効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}

		// 無効化
		this.gameObject.SetActive(false);
	}

	// お知らせの更新
	public void UpdateAdminPopUp(int _title, int _text, int _val) {
		// タイトル
		Title.text = GoeDataTableManager.Instance.GetText(_title);
		//　テキスト
		string tTxt = GoeDataTableManager.Instance.GetText(_text);
		// Every "%d" is replaced; e.g. "Got %d points" with _val 5 becomes "Got 5 points".
		tTxt = tTxt.Replace("%d", _val.ToString());
		Text.text = tTxt;

		// 表示開始
		tPosition.Play(true);
	}


	// お知らせの更新
	public void UpdateAdminPopUpForFriendPoint(int _title, int _text, int _val, int _val2) {
		// タイトル
		Title.text = GoeDataTableManager.Instance.GetText(_title);
		//　テキスト
		string tTxt = GoeDataTableManager.Instance.GetText(_text);
		// "%d0" and "%d1" both receive _val, and "%d2" receives _val2.
		tTxt = tTxt.Replace("%d0", _val.ToString());
		tTxt = tTxt.Replace("%d1", _val.ToString());
		tTxt = tTxt.Replace("%d2", _val2.ToString());
		Text.text = tTxt;

		// 表示開始
		tPosition.Play(true);
	}

}
