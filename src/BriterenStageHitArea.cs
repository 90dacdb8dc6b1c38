/*
 * Forwards trigger entry and exit on this collider to sendGameObject as StageHitAreaEnterMessage
 * and StageHitAreaExitMessage, passing the other collider. Nothing is sent while sendGameObject is
 * unset.
 */
using UnityEngine;

/// <summary>
/// ステージ用当たり判定オブジェクトクラス.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenStageHitArea")]
public class BriterenStageHitArea : MonoBehaviour
{
/////////////////////////////////////////////////////////
	// Profiprop
    /////////////////////////////////////////////////////////
    public enum StageHitAreaType
    {
        Numa	=	0,
    }


	/// <summary>
	/// ステージ当たり判定オブジェクトタイプ
	/// </summary>
	public StageHitAreaType	stageHitAreaType;

	/// <summary>
	/// SendMessageを送るゲームオブジェクト
	/// </summary>
	public GameObject sendGameObject;

    /////////////////////////////////////////////////////////
    // Method
    /////////////////////////////////////////////////////////
    /// <summary>
    /// コリジョンに入った
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
		if( sendGameObject != null )
		{
			// SendMessage reaches every MonoBehaviour on the receiver that has a method of this
			// name, with the Collider as its argument.
			sendGameObject.SendMessage( "StageHitAreaEnterMessage", other );
		}
	}
	 
    /// <summary>
    /// コリジョンから出た
    /// </summary>
    void OnTriggerExit(Collider other)
    {
		if( sendGameObject != null )
		{
			sendGameObject.SendMessage( "StageHitAreaExitMessage", other );
		}
	}
}
