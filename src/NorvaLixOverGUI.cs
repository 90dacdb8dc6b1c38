/*
 * Drives the battle-lost screen: a random tip, three buttons that each forward a menu event to the
 * base class, and per-button switches that disable a button. Start registers the instance on the
 * battle manager and fills the tip, and OnDestroy clears that reference.
 */
using UnityEngine;

public class NorvaLixOverGUI : NorvaLixGUIBase
{
	public UILabel			TitleLabel;
	public UILabel			RetryButtonLabel;
	public UILabel			WorldButtonLabel;
	public UILabel			ContinueButtonLabel;
	public UILabel 			tipsLabel;
	
	public GameObject		retryCrossObject;
	public Collider			retryButtonCollider;
	public GameObject		worldCrossObject;
	public Collider			worldButtonCollider;
	public GameObject		continueCrossObject;
	public Collider			continueButtonCollider;
	
	void Start()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleOverGUI = this;
		
		// tipsを設定する
		SettingTips();
	}
	
	void OnDestroy()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleOverGUI = null;
	}
	
	public void SettingTips()
	{
		if( tipsLabel == null ) return;
		
		if( GoeDataTableManager.Instance == null ) return;
		
		// ダメージを受けた時に表示されるTipsデータを取得
		GoeTableData tipsTable = GoeDataTableManager.Instance.GetTableData( "losstipsdata" );
		if( tipsTable == null )
		{
			Debug.LogWarning("Tipsデータが参照できません");
			return;
		}
		if( tipsTable.GetDataCount() == 0 )
		{
			Debug.LogWarning("Tipsデータが参照できません(2)");
			return;
		}
		// Random.Range with int bounds excludes the upper bound, so any row from 0 to count-1 can
		// be picked; the empty-table check above rules out an empty range.
		int v = Random.Range( 0, tipsTable.GetDataCount() );
		int textId = tipsTable.GetIntFromIndex( v, "message_text_id" );
		string tipsStr = GoeDataTableManager.Instance.GetText( textId );
		tipsLabel.text = tipsStr;
	}


	public void SetRetryButtonAccess( bool sw )
	{
		// Disabling a button shows its cross overlay and deactivates the collider's object so the
		// button takes no taps; enabling it does the reverse.
		if( retryCrossObject ) retryCrossObject.SetActiveRecursively(!sw);
		if( retryButtonCollider ) retryButtonCollider.gameObject.active = sw;
	}

	public void SetWorldButtonAccess( bool sw )
	{
		if( worldCrossObject ) worldCrossObject.SetActiveRecursively(!sw);
		if( worldButtonCollider ) worldButtonCollider.gameObject.active = sw;
	}

	public void SetContinueButtonAccess( bool sw )
	{
		if( continueCrossObject ) continueCrossObject.SetActiveRecursively(!sw);
		if( continueButtonCollider ) continueButtonCollider.gameObject.active = sw;
	}

	public void TapRetryButton()
	{
		pushButton(NorvaLix.BattleMenu.OverRetry);
	}

	public void TapWorldButton()
	{
		pushButton(NorvaLix.BattleMenu.OverWorld);
	}
	
	public void TapContinueButton()
	{
		pushButton(NorvaLix.BattleMenu.OverContinue);
	}
}
