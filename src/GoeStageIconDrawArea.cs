using UnityEngine;

/// <summary>
/// Class GoeStageIconDrawArea.
/// </summary>
public class GoeStageIconDrawArea : MonoBehaviour {

	/// <summary>
	/// ステージアイコンの表示判定コライダー
	/// </summary>
	[SerializeField]public BoxCollider bCollider;

	/// <summary>
	/// 描画判定エリアスクリプト.
	/// </summary>
	[SerializeField]public GoeRangeSpecification Range;

	int DrawNum = 0; //描画範囲内に接触しているカメラの数

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake() {
	
	}

   	/// <summary>
	/// 指定したゲームオブジェクト_otherが自身のコライダーに侵入した時に
	/// 呼ばれる関数.isTriggerのチェックが必要
	/// </summary>
	void OnTriggerEnter(Collider other) {
		
		// Counts overlapping cameras so that the icon stays drawn until the last one has left.
		DrawNum++;
		
		if ( DrawNum > 0 ) {
			Range.NonDrawGUI = false;
		}
	}
	
	/// <summary>
	/// 指定したゲームオブジェクトが自分のコライダーから
	/// 退出時に呼ばれる関数.isTriggerのチェックが必要
	/// </summary>
	void OnTriggerExit(Collider other) {
		
		DrawNum--;
		
		// Uses <= so that an unmatched exit still hides the GUI.
		if ( DrawNum <= 0 ) {
			Range.NonDrawGUI = true;
		}
	}
	
	/// <summary>
	/// Enables the collider.
	/// </summary>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public void EnableCollider(bool _enabled) {
		bCollider.enabled = _enabled;
		
		if ( _enabled == false ) {
			// Disabling the collider may skip the exit events, so the count is cleared to keep it
			// from going wrong.
			DrawNum = 0; //カメラ数初期化
		}
	}
}
