/*
 * Shifts the owner's avatar model sideways by offsetPos.x while a skill runs and puts it back when
 * the element ends or stops, or when the end flag is set with resetAtEndKeepTime. doneOffset links
 * the two halves: OffsetBodyPosition applies the shift at most once until ResetOffsetPosition
 * clears it, and a reset does nothing if no shift was applied.
 */
using UnityEngine;

public class BriterenSkillAvatarBodyOffsetElement : BriterenSkillBaseElement2
{
	[Header("BriterenSkillAvatarBodyOffsetElement")]
	public Vector3	offsetPos = Vector3.zero;				// ボディのオフセット.

	/// <summary>
	/// When false, the offset is applied only while the owner reports IsRunning.
	/// </summary>
	public bool			runAtDead = false;					// 死んだあとに実行するかどうか.
	private bool		doneOffset = false;					// オフセットが適用されているか.
	private Vector3		assignedPos = Vector3.zero;			// 前のポジション.
	
	[SerializeField] private bool resetAtEndKeepTime = false;	//スキルが終了しても経過時間スキルが終わらないなら強制リセットする
	

	//----------------------
	// Override.
	//----------------------
	public override void RunElement()
	{
		base.RunElement();

		//１度のみ
		if( onceFlag )
			return;
	
		// スキルが回復されたスキップ.
		if( recoveryFlag )
		{
			return;
		}
		
		// ボディのオフセット.
		OffsetBodyPosition();
	}

	//----------------------
	// private method.
	//----------------------
	private void OffsetBodyPosition()
	{
		if( doneOffset )
		{
			return;
		}
		if ( parentBattleController == null )
		{
			return;
		}
		if ( runAtDead == false && parentBattleController.IsRunning() == false )
		{
			return;
		}
		
		// アバター.
		BriterenAvatar avatar = parentBattleController.GetAvatar();
		if ( avatar == null )
		{
			return;
		}
    	
     	// アバターボディ.
     	GoeAvatarBody avatarBody = avatar.GetAvatarBody();
        // The body is only checked for presence; the offset itself is written to the avatar.
        if ( avatarBody == null )
        {
           	return;
		}
		
		// アバターのオフセットに値を入れておく
		var wModelOffX = Mathf.Min( offsetPos.x / Mathf.Max( avatar.myTransform.localScale.z, 0.01f ), 40.0f );
		avatar.modelOffsetX = wModelOffX;
		
		// 完了.
		doneOffset = true;
	}

	// 終了.
	public override void SetEndFlag( bool flg )
	{
		base.SetEndFlag(flg);
		
		//終わったらリセット
		if( flg )
		{
			if( this.resetAtEndKeepTime == true )
			{
				ResetOffsetPosition();
			}
		}
	}
	public override void EndElement()
	{
		base.EndElement();
		ResetOffsetPosition();
	}
	public override void StopElement()
	{
		base.StopElement();
		ResetOffsetPosition();
	}

	// 初期オフセット位置にリセットします
	private void ResetOffsetPosition()
	{
		if( !doneOffset  )
		{
			return;
		}
		if ( parentBattleController == null )
		{
			return;
		}
     	
     	// アバター.
     	BriterenAvatar avatar = parentBattleController.GetAvatar();
        if ( avatar == null )
        {
           	return;
        }
        
        // アバターボディ.
    	GoeAvatarBody avatarBody = avatar.GetAvatarBody();
        if ( avatarBody == null )
        {
           	return;
		}
		
		// ボディの変更.
		avatar.modelOffsetX = 0.0f;
		
		// オフセットの更新.
      	avatar.UpdateOffsetX();
		
		doneOffset = false;
	}
}
