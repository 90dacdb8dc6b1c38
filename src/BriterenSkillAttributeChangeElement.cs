/*
 * Changes the owning unit's attribute when run during an attribute battle and fires a direct skill
 * matched to the new attribute. RunElement filters on the recovery flag, the once flag and the
 * battle type; ChangeAttribute then derives the new value from changeMode and the current
 * attribute, and SetNewAttribute stores it. Finally the HP GUI is reinitialised and shown for 3
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class BriterenSkillAttributeChangeElement : BriterenSkillBaseElement2
{
	public enum ChangeMode	//Attributeを変更する
    {
        Goo = 0,
        Choki = 1,
        Par = 2,
        ToStrong = 3,		//攻撃対応準備に変更する
        ToWeak = 4,			//防御対応準備に変更する
		Random = 5,			//戦闘開始時にランダム変更する
		ToNone,				//攻撃も防御も属性不利にする
		ToMulti,			//攻撃も防御も属性有利にする
	};

	[SerializeField] private ChangeMode	changeMode = ChangeMode.Goo;	//変更モード
	[SerializeField] private string	changeGooSkillName = string.Empty;		// グー属性時のスキル
	[SerializeField] private string	changeChokiSkillName = string.Empty;	// チョキ属性時のスキル
	[SerializeField] private string	changeParSkillName = string.Empty;		// パー属性時のスキル
	/// <summary>
	/// Fired for any resulting attribute other than Goo, Choki or Par, such as None or Multi.
	/// </summary>
	[SerializeField] private string changeOtherSkillName = string.Empty;	// 属性が上記以外の時のスキル
		
	/// <summary>
	/// All four skill names are added, including empty ones.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		base.GetAssetBundles(abnames);
		abnames.Add( changeGooSkillName );
		abnames.Add( changeChokiSkillName );
		abnames.Add( changeParSkillName );
		abnames.Add( changeOtherSkillName );
	}

	public override void RunElement()
	{
		base.RunElement();
		
		if( recoveryFlag )
			return;
		
		//１度のみ
		if( onceFlag )
			return;
		
		//バトル管理者が属性バトルタイプでなければ作用しない
		NorvaLixManager wBtlMng = NorvaLixManager.Instance;
		// A missing manager does not block the change; only a manager that reports a non-attribute
		// battle does.
		if( wBtlMng != null )
		{
			if( wBtlMng.IsAttributeBattle() == false )
				return;
		}

		ChangeAttribute();
	}
	
	//属性を変更
	private void ChangeAttribute()
	{
		if( parentBattleController == null )
			return;
		
		//自分の属性を取得する
		NorvaLix.AttributeType buffAttr = parentBattleController.attributeType;
		//チェンジモードに寄らず、強い準備・弱い準備は独自設定で属性を決める
		switch( this.changeMode )
		{
		case ChangeMode.Goo:
			buffAttr = NorvaLix.AttributeType.Goo;
			break;
			
		case ChangeMode.Choki:
			buffAttr = NorvaLix.AttributeType.Choki;
			break;
			
		case ChangeMode.Par:
			buffAttr = NorvaLix.AttributeType.Par;
			break;
			
		case ChangeMode.ToStrong:
			//攻撃が効果的な属性にして受けるダメージを増加させる
			buffAttr = parentBattleController.GetBadAttribute();
			break;
			
		case ChangeMode.ToWeak:
			//被ダメージを軽減できる準備
			buffAttr = parentBattleController.GetGoodAttribute();
			break;
		
		case ChangeMode.Random:
			//３すくみで適当に決める・現在の属性は除く
			int oldVal = (int)buffAttr;
			// Redraws from 1 to 3 (the int maximum is exclusive) until the value differs from the
			// current one, e.g. current 2 yields 1 or 3; a current value outside 1 to 3 is
			// replaced by the first draw.
			int odds = oldVal;
			while( odds == oldVal )
			{
				odds = Random.Range( 1, 4 );	// グー・チョキ・パー
			}
			
			buffAttr = (NorvaLix.AttributeType)odds;
			
			Debug.Log( "old = " + oldVal + " / odds = " + odds + " / new = " + buffAttr );
			break;
		
		case ChangeMode.ToNone:
			//全てに対して効果が無い（属性不利な時のダメージ計算しか利用はしないだろう）
			buffAttr = NorvaLix.AttributeType.None;
			break;
			
		case ChangeMode.ToMulti:
			//全てに対して効果が有り（属性有利な時のダメージ計算しか利用はしないだろう）
			buffAttr = NorvaLix.AttributeType.Multi;
			break;
		}
		
		//属性変更
		//数値セット
		SetNewAttribute( buffAttr );
		//オーラ変更
		switch( buffAttr )
		{
		case NorvaLix.AttributeType.Goo:
			parentBattleController.GoDirectSkill( this.changeGooSkillName, false, false );
			break;
		case NorvaLix.AttributeType.Choki:
			parentBattleController.GoDirectSkill( this.changeChokiSkillName, false, false );
			break;
		case NorvaLix.AttributeType.Par:
			parentBattleController.GoDirectSkill( this.changeParSkillName, false, false );
			break;
			
		default:
			parentBattleController.GoDirectSkill( this.changeOtherSkillName, false, false );
			break;
		}
		
		//UIアイコン変更
		NorvaLixHpGUI hpGUI = parentBattleController.GetMyHPGUI();
		if( hpGUI )
		{
			hpGUI.ReInit( parentBattleController );
			hpGUI.Show(true, 3.0f);
		}
	}
	
	//自分のステータスを変更する
	private void SetNewAttribute( NorvaLix.AttributeType attr )
	{
		if( parentBattleController == null )
			return;
		
		//属性を切り替え
		parentBattleController.SetAttribute( attr );
	}
}
