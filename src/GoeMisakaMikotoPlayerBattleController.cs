/*
 * A player controller that uses its own skill lists when one specific weapon item is equipped.
 * Both skill entry points set m_IsTapAttack before resolving the name, because
 * GetUseAttackSkillName uses that flag to choose the tap or normal list. With the weapon equipped,
 * names come from the special lists. Otherwise they come from the avatar, and if it gives null,
 * from the inherited arrays. An index outside a list gives an empty name instead of an exception.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 御坂芝居。
 * 使用武器が特殊な場合に使用スキルを変更するように処理を上書きしたクラス。
 * ※以前使用しているGoePlayerBattleController2を継承しています。
 * @version 1.0.0
 */
public class GoeMisakaMikotoPlayerBattleController : BriterenPlayerBattleController2
{	

	[Header ("GoeMisakaMikotoPlayerBattleController")]
	/**
	 * 固定武器装備状態に強制するデバッグフラグ.
	 * 
	 * @version Ver1.0.0
	 */
	[SerializeField]
	private bool m_DebugIsEquippedSpecualWeapon;
	
	/**
	 * 特殊武器ID.
	 * 
	 * @version Ver1.0.0
	 */
	[SerializeField]
	private NorvaLix.ItemID m_MySpecialItemWeaponId;

	/**
	 * 今発動してるのがタップスキルかどうか.
	 * 
	 * @version Ver1.0.0
	 */
	private bool m_IsTapAttack;

	/**
	 * 装備時のタップスキル名.
	 * 
	 * @version Ver1.0.0
	 */
	[SerializeField]
	private List<string> m_SpecialTapSkillNames = new List<string>();
	
	/**
	 * 装備時の通常スキル名.
	 * 
	 * @version Ver1.0.0
	 */
	[SerializeField]
	private List<string> m_SpecialNormalSkillNames = new List<string>();
	

	protected override void getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames(abnames);
		
		// Only non-empty special names are added to the asset list.
		for( int i = 0 ; i < m_SpecialTapSkillNames.Count ; ++i )
		{
			if( false == string.IsNullOrEmpty( m_SpecialTapSkillNames[i] ) )
			{
				abnames.Add(m_SpecialTapSkillNames[i]);
			}
		}

		for( int i = 0 ; i < m_SpecialNormalSkillNames.Count ; ++i )
		{
			if( false == string.IsNullOrEmpty( m_SpecialNormalSkillNames[i] ) )
			{
				abnames.Add(m_SpecialNormalSkillNames[i]);
			}
		}
	}
	
	public override void GoTapSkill(int index)
	{
		m_IsTapAttack = true;
		// Tap skills always go out as main skills.
		goSkill( GetUseAttackSkillName( index ), true, false );
			
		adjustTapSkillCamera();
	}
	
	public override void GoNormalSkill(int index, bool isMain)
	{
		m_IsTapAttack = false;
		goSkill( GetUseAttackSkillName( index ), isMain, false );
	}
	
	
	/**
	 * 使用スキル名を返す.
	 * 
	 * @version Ver1.0.0
	 * @param int useSkillIndex 参照対象としたいスキル名配列の要素番号.
	 * @return 使用スキル名.
	 */
	private string GetUseAttackSkillName(int useSkillIndex)
	{
		string useSkillName = string.Empty;
		if( IsEquippedSpecualWeapon() )
		{
			// An index outside the special list gives an empty name.
			if( m_IsTapAttack )
			{
				//タップスキルだったら　idx<配列数なら。
				if (useSkillIndex >= 0 && useSkillIndex < m_SpecialTapSkillNames.Count ) {
					useSkillName = m_SpecialTapSkillNames [useSkillIndex];
				}
			}
			else
			{
				//通常攻撃だったら　idx<配列数int使用しているので配列数生成を分かりやすくしています.
				if (useSkillIndex >= 0 && useSkillIndex < m_SpecialNormalSkillNames.Count ) {
					useSkillName = m_SpecialNormalSkillNames [useSkillIndex];
				}
			}
		}
		else
		{
			if (myAvatar != null) {
				// The avatar's asset name is tried first. For normal skills it depends on whether
				// the character faces right.
				useSkillName = m_IsTapAttack ? myAvatar.GetTapSkillAssetName (useSkillIndex) : myAvatar.GetNormalSkillAssetName (useSkillIndex, CheckRightDirection ());
			}
			// Only a null name falls back to the arrays; an empty string from the avatar does not.
			if (useSkillName == null) {
				if (m_IsTapAttack) {
					//タップスキルだったら　idx<配列数なら。
					if (tapSkillNames != null && useSkillIndex >= 0 && useSkillIndex < tapSkillNames.Length) {
						useSkillName = tapSkillNames [useSkillIndex];
					}
				} else {
					string[] nodes = null;
					// When facing left, the left list is used if it has entries; otherwise the
					// normal list is used.
					if (CheckRightDirection () == false && leftNormalSkillNames != null && leftNormalSkillNames.Length > 0) {
						nodes = leftNormalSkillNames;
					} else {
						nodes = normalSkillNames;
					}
					if (nodes != null && useSkillIndex >= 0 && useSkillIndex < nodes.Length) {
						useSkillName = nodes [useSkillIndex];
					}
				}
			}
		}
		// A null or empty result always comes back as string.Empty.
		return (string.IsNullOrEmpty(useSkillName)) ? string.Empty : useSkillName;
	}
	
	
	/**
	 * 武器固定装備をしているかどうか.
	 * 
	 * @version Ver1.0.0
	 * @return 武器固定装備をしているか否か.
	 */
	private bool IsEquippedSpecualWeapon()
	{
		if (NorvaLixManager.Instance == null) {
			return false;
		}

		int equipItemId = -1;
		// In Game mode the weapon actually equipped is checked; in any other mode the preview item
		// ID is checked.
		if( NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game )
		{
			equipItemId = GetEquipWeaponItemId();
		}
		else
		{
			equipItemId = NorvaLixManager.Instance.preViewEquipItemID;
		}
		
		// IDs of 0 or less never match, so the initial -1 means no special weapon.
		if( equipItemId > 0 && equipItemId == (int)m_MySpecialItemWeaponId )
        {
            return true;
		}
		
		return false;
	}


}
