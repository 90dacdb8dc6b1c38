/*
 * Fills an attribute plate, a background sprite plus a text label, for a job number. Each setter
 * blanks the label and hides or replaces the sprite when CheckOpenRank6 is false. Sprite names
 * come from GetCharaAttribute, and texts come from GoeDataTableManager IDs built from the job.
 */
using UnityEngine;

public class GoeZokuseiPlate : MonoBehaviour {
	public UILabel Label;
	public UISprite BG;

	//! 属性文字の座標(属性ありの場合)
	public Vector3 LabelPosZokuseiActive = new Vector3(17.0f, -0.5f, -150);
	//! 属性文字の座標(属性なしの場合)
	public Vector3 LabelPosZokuseiNoneActive = new Vector3(6.0f, -0.5f, -150);

	/// <summary>
	/// Jobs up to MaxOriginalNPCID use text CategoryTextID+job, except 253, which has a fixed text
	/// ID. Higher jobs of 800 or more are lowered by 200 before both lookups; for example 812 looks
	/// up 612.
	/// </summary>
	public void SetZokusei( int job ) {
		if( GoeGenericFunction.Instance.CheckOpenRank6() ) {
			if( job <= GoeDynamicStatusManager.Instance.MaxOriginalNPCID ){
				BG.spriteName = GoeGenericFunction.Instance.GetCharaAttribute(job);
				BG.enabled = true;
				if( 253 == job ){
					Label.text = GoeDataTableManager.Instance.GetText(2200999);
				} else {
					Label.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.CategoryTextID+job);
				}
			} else {
				if( 800 <= job ){		// 転生職の時は
					job -= 200;			// ここから引く
				}
				BG.spriteName = GoeGenericFunction.Instance.GetCharaAttribute(job);
				BG.enabled = true;
				Label.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.CategoryTextID+job);
			}
		} else {
			BG.enabled = false;
			Label.text = string.Empty;
		}
	}

	/// <summary>
	/// The text ID is 2300000 plus the job, so job 5 reads text 2300005.
	/// </summary>
	public void SetEvolveZokusei( int job ) {
		if( GoeGenericFunction.Instance.CheckOpenRank6() ) {
			BG.spriteName = GoeGenericFunction.Instance.GetCharaAttribute(job);
			BG.enabled = true;
			Label.text = GoeDataTableManager.Instance.GetText(2300000+job);
		} else {
			BG.enabled = false;
			Label.text = string.Empty;
		}
	}

	/// <summary>
	/// プリンセス用属性テキスト設定(アイテム使用時)
	/// </summary>
	/// <param name="zokusei">属性で上昇する▲表示</param>
	/// <param name="osyare">おしゃれ限定</param>
	/// <param name="daiseikou_up_stone">第生高限定</param>
	/// <param name="upgrade_stone">職業変更限定</param>
	/// <param name="searchassistance">探し限定</param>
	public void SetZokusei2( int job, bool zokusei, bool osyare, bool daiseikou_up_stone, bool upgrade_stone, bool searchassistance ) {

		// When the rank check fails, zokusei is forced false, so the plate falls back to the
		// zName[5] sprite and the no-attribute label position.
		if( true == GoeGenericFunction.Instance.CheckOpenRank6() ) {
			if( (true == zokusei) && (null != BG) ){
				BG.spriteName = GoeGenericFunction.Instance.GetCharaAttribute(job);
				BG.enabled = true;
			}
		} else {
			zokusei = false;
		}

		if( (false == zokusei) && (null != BG) ){
			BG.spriteName = GoeDynamicStatusManager.Instance.zName[5];
			BG.enabled = true;
		}

		if( null != Label ){
			// Label priority: the daiseikou stone text first, then the upgrade stone, then search
			// assistance. Only when all three are false does the osyare text or the job text
			// apply.
			if( (false == daiseikou_up_stone) && (false == upgrade_stone) && (false == searchassistance) ){
				if( false == osyare ){
					if( true == GoeGenericFunction.Instance.CheckTransJobCategory(job) ){
						Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.JobTextID + job );
					} else {
						Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.JobTextID + job );
					}
				} else {
					Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.OsyareTextID );
				}
			} else {
				if( true == daiseikou_up_stone ){
					Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.DaiseikouStoneTextID );
				} else
				if( true == upgrade_stone ){
					Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.UpgradeStoneTextID );
				} else {
					Label.text = GoeDataTableManager.Instance.GetText( GoeDynamicStatusManager.Instance.SearchAssistanceItem );
				}
			}

			// The label is shifted further right when the attribute sprite is shown.
			if( true == zokusei ){
				Label.transform.localPosition = LabelPosZokuseiActive;
			} else {
				Label.transform.localPosition = LabelPosZokuseiNoneActive;
			}
		}
	}
}
