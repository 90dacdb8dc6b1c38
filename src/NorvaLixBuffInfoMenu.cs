/*
 * Fills one row of a buff list from a NorvaLixBuffInfo. SetBuff stores the entry and then sets the
 * icon, name, parameter text and background in turn, and each step reads the stored BuffType. A
 * NONE entry blanks the row: no icon, empty name and text, NotLabel shown and the background
 * hidden. Item icons are taken from a shared pool, parented under IconBase, and handed back
 * through RecycleItemIcon.
 */
using UnityEngine;

public class NorvaLixBuffInfoMenu : MonoBehaviour {

	/// <summary>
	/// BuffType picks the icon source, the name source, the text colour and the background sprite.
	/// NONE marks an empty row.
	/// </summary>
	public enum BUFFTYPE {
		DRESS_MAIN,
		DRESS_SUB,
		GOODS,
		FRIEND_DRESS,
		MINE_SUPPORTER,
		FRIEND_SUPPORTER,
		SPECIALSTAGEDRESS,
		NPC,
		PRINCESS_SKILL,
		FRIEND_PRINCESS_SKILL,
		NONE
	}

	public NorvaLixRouletteIcon CharaIcon;
	public UILabel ItemName;
	public UILabel ItemParam;
	public UILabel NotLabel;
	public UISprite BG;
	public UISprite PrincessSkillIcon;
	public GameObject IconBase;
	/// <summary>
	/// Pooled icon currently held by this row, or null when there is none.
	/// </summary>
	private GameObject ItemIcon;
	private NorvaLixBuffInfo BuffInfo;

	/// <summary>
	/// The stored entry must be set before the helpers run, since each of them reads BuffInfo
	/// instead of taking a parameter.
	/// </summary>
	public void SetBuff( NorvaLixBuffInfo _info ) {
		BuffInfo	 = _info;

		SetIcon();
		SetName();
		SetParam();
		SetBG();
	}

	private void SetIcon() {
		// Hidden by default, an empty entry included; only the princess skill types turn it back on.
		PrincessSkillIcon.enabled = false;
		if ( BuffInfo.BuffType == BUFFTYPE.NONE ) {
			RecycleItemIcon();
			CharaIcon.gameObject.SetActive( false );
			return;
		}

		if ( BuffInfo.BuffType == BUFFTYPE.NPC ) {
			CharaIcon.gameObject.SetActive( true );
		} else {
			CharaIcon.gameObject.SetActive( false );
		}
		// Returns any icon this row already holds before showing the new entry, so reusing the
		// row never leaves an earlier icon parented under IconBase.
		RecycleItemIcon();

		if ( BuffInfo.BuffType == BUFFTYPE.NPC ) {
			CharaIcon.SetDrawLevel( false );
			CharaIcon.SetAttribute( -1 );
			CharaIcon.SetIconJob( BuffInfo.ID , BuffInfo.isNPC );
		} else if ( BuffInfo.BuffType == BUFFTYPE.PRINCESS_SKILL || BuffInfo.BuffType == BUFFTYPE.FRIEND_PRINCESS_SKILL ) {
			PrincessSkillIcon.enabled = true;
			GoeGenericFunction.Instance.SetPrincessSkillIconImage( PrincessSkillIcon, BuffInfo.ID );
		} else {
			// Every type other than NPC and the princess skill types shows a pooled item icon
			// under IconBase.
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon( BuffInfo.ID , false , false , 0, -1 , -1, false,  IconBase.transform );

			// Centres the icon on IconBase at unit scale and turns off its extra sprites and text.
			if ( ItemIcon != null ) {
				ItemIcon.transform.localPosition = Vector3.zero;
				ItemIcon.transform.localScale = Vector3.one;
				ItemIcon.gameObject.SetActive( true );
				GoeItemIcon kGoeItemIcon = ItemIcon.GetComponent<GoeItemIcon>();
				kGoeItemIcon.DisableZIcon();
				kGoeItemIcon.SetDisableAllText();
				kGoeItemIcon.DisableMaxSprite();
				kGoeItemIcon.SelectIconSet( false );
				kGoeItemIcon.CheckIconSet( false );
			}
		}
	}

	private void SetName() {
		if ( BuffInfo.BuffType == BUFFTYPE.NONE ) {
			ItemName.text = string.Empty;
			return;
		}

		GoeTableData tb = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
		// An NPC entry with isNPC set takes its name from the itemdatas text id, like other types.
		// Otherwise it uses the stored Name.
		if ( BuffInfo.BuffType == BUFFTYPE.NPC ) {
			if ( BuffInfo.isNPC ) {
				ItemName.text = GoeDataTableManager.Instance.GetText( tb.GetIntFromId( BuffInfo.ID , "text" ) );
			} else {
				ItemName.text = BuffInfo.Name;
			}
		} else {
			ItemName.text = GoeDataTableManager.Instance.GetText( tb.GetIntFromId( BuffInfo.ID , "text" ) );
		}
	}
	
	private void SetParam() {
		if ( BuffInfo.BuffType == BUFFTYPE.NONE ) {
			ItemParam.text = string.Empty;
			NotLabel.enabled = true;

			return;
		}

		ItemParam.text = BuffInfo.Text;
		NotLabel.enabled = false;

		// NONE has already returned above, so it needs no case here.
		switch ( BuffInfo.BuffType ) {
		case BUFFTYPE.DRESS_MAIN:
		case BUFFTYPE.FRIEND_DRESS:
		case BUFFTYPE.SPECIALSTAGEDRESS:
			ItemParam.color = new Color( 1.0f , 0.400f ,0.0f );
			break;
		case BUFFTYPE.DRESS_SUB:
			ItemParam.color = new Color( 0.133f , 1.000f ,0.0f );
			break;
		case BUFFTYPE.GOODS:
			ItemParam.color = new Color( 0.976f , 0.490f ,0.6f );
			break;
		case BUFFTYPE.MINE_SUPPORTER:
		case BUFFTYPE.FRIEND_SUPPORTER:
			ItemParam.color = new Color( 0.000f , 0.882f ,1.0f );
			break;
		case BUFFTYPE.NPC:
			ItemParam.color = Color.white;
			break;
		case BUFFTYPE.PRINCESS_SKILL:
		case BUFFTYPE.FRIEND_PRINCESS_SKILL:
			ItemParam.color = new Color( 0.000f , 0.875f ,1.0f );
			break;
		}
	}

	private void SetBG() {
		if ( BuffInfo.BuffType == BUFFTYPE.NONE ) {
			BG.enabled = false;
			return;
		}
		BG.enabled = true;

		// Red marks NPC entries, green marks a friend's entries, and blue marks everything else.
		if ( BuffInfo.BuffType == BUFFTYPE.NPC ) {
			BG.spriteName = "bg_battle_buff_list_red";
		} else if ( BuffInfo.BuffType == BUFFTYPE.FRIEND_DRESS || BuffInfo.BuffType == BUFFTYPE.FRIEND_SUPPORTER || BuffInfo.BuffType == BUFFTYPE.FRIEND_PRINCESS_SKILL ) {
			BG.spriteName = "bg_battle_buff_list_green";
		} else {
			BG.spriteName = "bg_battle_buff_list_blue";
		}
	}

	/// <summary>
	/// Public so other code can release the icon. Clearing the field makes a second call do
	/// nothing.
	/// </summary>
	public void RecycleItemIcon() {
		if ( ItemIcon != null ) {
			GoeIconPoolManager.Instance.RecycleItemIcon( ItemIcon );
			ItemIcon = null;
		}
	}
}
