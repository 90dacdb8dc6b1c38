using UnityEngine;

/**
 * @file	GoeMagicaMove.cs
 *
 * @brief	キャラクタ移動管理.
 */
public class GoeMagicaMove
{
	/*!
	 * @brief	移動開始地点.
	 */
	Vector3 moveStartPos { get;  set; }
	
	/*!
	 * @brief	移動終了地点.
	 */
	Vector3 moveEndPos { get;  set; }
	
	/*!
	 * @brief	移動現在地.
	 */
	Vector3 moveNowPos { get;  set; }
	
	/*!
	 * @brief	移動X軸オフセット座標.
	 */
	float moveXOffset { get;  set; }
	
	private Transform ownerTransform;						//!< 親オブジェクトのトランスフォーム.
	private GameObject ownerGameObject;						//!< 親オブジェクトのゲームオブジェクト.

	// 高さ移動用
	private float moveNowHeight;
	private float moveHeightTime;
	private float moveTargetHeight;
	
	// 回転用
	private Quaternion moveStartQuat;
	private Quaternion moveEndQuat;
	private Quaternion moveNowQuat;

	private string updatePositionMessage;
	
	private string updateHeightMessage;
	private string completeHeightMessage;
	
	private iTween.EaseType movePosEaseType = iTween.EaseType.linear;
	private iTween.EaseType moveQuatEaseType = iTween.EaseType.linear;

	/*!
	 * @brief	初期設定.
	 * 
	 * @param	obj					移動を実行するオブジェクト
	 * 
	 * 必ず実行するオブジェクトで呼びだされる.
	 */
	public void Init(GameObject obj)
	{
		ownerGameObject = obj;
		ownerTransform = obj.transform;
	}
	
	/*!
	 * @brief	データをリセットする
	 */
	public void ResetData()
	{
		StopMove();
		moveXOffset = 0f;
	}
	
	/*!
	 * @brief	移動処理を一時停止.
	 */
	public void Pause()
	{
		iTween.Pause(ownerGameObject);
	}
	
	/*!
	 * @brief	移動処理を再開.
	 */
	public void Resume()
	{
		iTween.Resume(ownerGameObject);
	}
	
	/*!
	 * @brief	移動処理を終了.
	 */
	public void StopMove()
	{
		iTween.StopByName(ownerGameObject, "movePos");
		iTween.StopByName(ownerGameObject, "moveHeight");
		iTween.StopByName(ownerGameObject, "moveRot");
	}
	
	/*!
	 * @brief	移動開始.
	 * 
	 * @param	spos				移動開始地点
	 * @param	epos				移動終了地点
	 * @param	movetime			移動時間
	 * @param	easeType			移動タイプ
	 * @param	updatePositionMessage		移動時メソッド
	 * 
	 * 移動開始地点から終了地点へ何秒で移動する.
	 * 設定した移動タイプで移動する.
	 */
	public void StartMove(Vector3 spos, Vector3 epos, float movetime,
		iTween.EaseType easeType, string updatePositionMessage)
	{
		// The rotation tween is not stopped here, so a turn can run while the body moves.
		iTween.StopByName(ownerGameObject, "movePos");
		iTween.StopByName(ownerGameObject, "moveHeight");
		
		this.moveStartPos = spos;
		this.moveEndPos = epos;
		this.moveNowPos = spos;
		this.movePosEaseType = easeType;
		this.updatePositionMessage = updatePositionMessage;
		
		iTween.ValueTo(ownerGameObject, iTween.Hash(
			"name", "movePos",
			"from", 0.0f,
			"to", 1.0f,
			"time", movetime,
			"easetype", easeType,
			"onupdate", updatePositionMessage
		));
	}
	
	/*!
	 * @brief	デフォルトの移動処理.
	 * 
	 * @param	value				移動処理の割合(0～1)
	 */
	public void DefaultUpdatePosition(float value)
	{
		moveNowPos = Vector3.Lerp(moveStartPos, moveEndPos, value);
		// The X offset is added only to the written position, not to moveNowPos, so later lerps
		// stay on the straight path.
		ownerTransform.position = moveNowPos + new Vector3(moveXOffset, 0, 0);
	}
	
	/*!
	 * @brief	放物線で移動開始.
	 * 
	 * @param	spos				移動開始地点
	 * @param	epos				移動終了地点
	 * @param	movetime			移動時間
	 * @param	easeType			移動タイプ
	 * @param	height				最高到達地点
	 * @param	heightTime			移動にかける時間
	 * @param	updatePositionMessage		移動時メソッド
	 * @param	updateHeightMessage			高さ変更メソッド
	 * @param	completeHeightMessage		高さ移動が終了した場合メソッド
	 * 
	 * 移動開始地点から終了地点へ何秒で移動する.
	 * 設定した移動タイプで移動する.
	 * 現在の位置には影響させず、指定されたHeightへ
	 * heightTimeの半分の時間をかけて移動する.
	 */
	public void StartMoveWithHeight(Vector3 spos, Vector3 epos, float movetime,
		iTween.EaseType easeType, float height, float heightTime,
		string updatePositionMessage, string updateHeightMessage, string completeHeightMessage)
	{
		iTween.StopByName(ownerGameObject, "movePos");
		iTween.StopByName(ownerGameObject, "moveHeight");
		
		// デフォルトの高さを設定
		moveNowHeight = 0;
		// Half the given time is used for the rise and the other half for the fall in
		// DefaultCompleteHeight, so height returns to 0 after heightTime in total.
		moveHeightTime = (heightTime * 0.5f);
		
		// 移動開始と終了場所を設定
		this.moveStartPos = spos;
		this.moveEndPos = epos;
		this.moveNowPos = spos;
		
		// 位置移動に関する設定
		this.movePosEaseType = easeType;
		this.updatePositionMessage = updatePositionMessage;
		
		// 高さ変更の移動に関する設定
		this.updateHeightMessage = updateHeightMessage;
		this.completeHeightMessage = completeHeightMessage;
		
		// 移動開始用メソッド
		iTween.ValueTo(ownerGameObject, iTween.Hash(
			"name", "movePos",
			"from", 0.0f,
			"to", 1.0f,
			"time", movetime,
			"easetype", easeType,
			"onupdate", updatePositionMessage
		));
		
		// 高さ変更開始のメソッド
		iTween.ValueTo(ownerGameObject, iTween.Hash(
			"name", "moveHeight",
			"from", 0.0f,
			"to", height,
			"time", moveHeightTime,
			"easetype", iTween.EaseType.easeOutSine,
			"onupdate", updateHeightMessage,
			"oncomplete", completeHeightMessage
		));
	}
	
	/*!
	 * @brief	デフォルトの移動処理(高さ情報あり).
	 * 
	 * @param	value 	移動処理の割合
	 */
	public void DefaultUpdatePosWithHeight(float value)
	{
		moveNowPos = Vector3.Lerp(moveStartPos, moveEndPos, value);
		
		Vector3 nowPos = moveNowPos;
		// The last height from the height tween is added on top of the lerped position, so the two
		// tweens can update at separate times.
		nowPos.y += moveNowHeight;
		
		ownerTransform.position = nowPos + new Vector3(moveXOffset, 0, 0);
	}
	
	/*!
	 * @brief	高さ情報変更処理.
	 * 
	 * @param	value 	移動処理の割合
	 */
	public void DefaultUpdateHeight(float value)
	{
		moveNowHeight = value;
		
		Vector3 nowPos = moveNowPos;
		// moveNowPos is last set by the position update, so the height is applied on top of the
		// current point on the path.
		nowPos.y += moveNowHeight;
		
		ownerTransform.position = nowPos + new Vector3(moveXOffset, 0, 0);
	}
	
	/*!
	 * @brief	最高到達地点から高さを0へ戻す.
	 */
	public void DefaultCompleteHeight()
	{
		// 戻るときは、0に向かって下がっていく
		iTween.ValueTo(ownerGameObject, iTween.Hash(
			"name", "moveHeight",
			"from", moveNowHeight,
			"to", 0.0f,
			"time", moveHeightTime,
			"easetype", iTween.EaseType.easeInSine,
			"onupdate", updateHeightMessage
		));
	}
	
	/*!
	 * @brief	回転開始.
	 * 
	 * @param	sq				回転開始角度
	 * @param	eq				移動終了角度
	 * @param	mtime			回転時間
	 * @param	easeType		回転タイプ
	 * @param	updateRotationMessage		回転処理メソッド
	 * 
	 * 移動開始地点から終了地点へ何秒で回転する.
	 * 設定した回転タイプで回転する.
	 */
	public void StartRotation(Quaternion sq, Quaternion eq, float mtime, 
		iTween.EaseType easeType, string updateRotationMessage)
	{
		iTween.StopByName(ownerGameObject, "moveRot");
		
		this.moveStartQuat = sq;
		this.moveEndQuat = eq;
		this.moveNowQuat = sq;
		
		iTween.ValueTo(ownerGameObject, iTween.Hash(
			"name", "moveRot",
			"from", 0f,
			"to", 1.0f,
			"time", mtime,
			"easetype", easeType,
			"onupdate", updateRotationMessage
		));
	}
	
	/*!
	 * @brief	位置、方向を指定して回転開始.
	 */
	public void StartRotation(Transform t, Vector3 dir, float mtime, 
		iTween.EaseType easeType, string updateRotationMessage)
	{
		// A zero dir gives LookRotation no direction to face.
		Quaternion rotation = Quaternion.LookRotation(dir, Vector3.up);
		
		this.StartRotation(t.rotation, rotation, mtime, easeType, updateRotationMessage);
	}
	
	/*!
	 * @brief	デフォルトの回転処理.
	 * 
	 * @param	value					回転の割合（0〜1）
	 */
	public void DefaultUpdateRotation(float value)
	{
		moveNowQuat = Quaternion.Slerp(moveStartQuat, moveEndQuat, value);
		// Rotation is set absolutely, so another rotation change during the tween is overwritten.
		ownerTransform.rotation = moveNowQuat;
	}
}
