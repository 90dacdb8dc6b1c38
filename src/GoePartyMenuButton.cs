/*
 * Fills one party-list entry with a character's level-based attack, HP, icon, attribute, name and
 * title, and shows or hides a selection marker. SetStatus should run before TapMenu, because
 * TapMenu passes NPCID to the party scene and NPCID is 0 until SetStatus sets it. TapMenu acts
 * only in the NPC party mode. SelectMenu shows the same marker without notifying the scene, and
 * EraseCheckMark removes it.
 */
using UnityEngine;

public class GoePartyMenuButton : MonoBehaviour
{
	public UILabel PopularName;
	public UILabel Name;
	public UILabel Atk;
	public UILabel HP;
	public UILabel NumberLabel;
	
	public UISprite Mask;
	public UISprite CheckMark;
	public NorvaLixRouletteIcon CharaIcon;

	public GoePartyScene PartyScene;
	public UIDragPanelContents DragPanelContents;

	/// <summary>
	/// Set by SetStatus, then used for the transformation check and to choose the name label's
	/// scale.
	/// </summary>
	private int JobID = 0;
	public int NPCID = 0;

	public BoxCollider bCollider;

	public void SetStatus( int job , int id , int lv )
	{
		JobID = job;
		NPCID = id;

		int Atack = 0;
		int Def = 0;
		int Hp = 0;

		// This result decides both the stats that are fetched and which job id the icon uses.
		bool isTrans = GoeGenericFunction.Instance.CheckEqupTransJobItem( JobID , lv );
		GoeUserStatusManager.Instance.GetCharacterBaseStatus( job , lv , out Atack , out Def, out Hp, isTrans );

		Atk.text = Atack.ToString();
		HP.text = Hp.ToString();

		// Resets the marker so that a reused entry does not keep an earlier selection.
		NumberLabel.text = string.Empty;
		Mask.enabled = false;
		
		int iconJob = job;
		
		// The 600 offset applies only when transformed and the job is not already in the
		// transformed category; for example, job 12 becomes 612.
		if( isTrans && !GoeGenericFunction.Instance.CheckTransJobCategory( iconJob ) ){
			iconJob += 600;
		}
		
		CharaIcon.SetLevel( lv );
		CharaIcon.SetIconJob( iconJob , true );
		
		// The attribute is shown only once CheckOpenRank6 passes; otherwise -1 is sent.
		if( GoeGenericFunction.Instance.CheckOpenRank6() == true ){
			CharaIcon.SetAttribute( GoeGenericFunction.Instance.GetCharaAttributeID( iconJob ) );
		}else{
			CharaIcon.SetAttribute( -1 );
		}

		Name.text = GoeDataTableManager.Instance.GetText( GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "text") );
		// The count is looked up under the normal job id and reduced by one, so a count of 1 adds
		// no suffix and 3 adds "+2".
		int iNumInfo = GoeUserStatusManager.Instance.GetItemNumInfo( GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( iconJob ) ) - 1;
		if( 1 <= iNumInfo ){
			// Uses an NGUI colour tag, which "[-]" closes.
			Name.text += "[f05f05]+" + iNumInfo.ToString() + "[-]";
		}
		
		//サイズ調整
		if( JobID == 53 ) 		Name.transform.localScale = new Vector3( 22f, 22f, 1f );
		else if( JobID == 71 ) 	Name.transform.localScale = new Vector3( 18f, 22f, 1f );
		else if( JobID == 72 ) 	Name.transform.localScale = new Vector3( 20f, 22f, 1f );
		else if( JobID == 73 ) 	Name.transform.localScale = new Vector3( 16f, 20f, 1f );
		else if( JobID == 79 ) 	Name.transform.localScale = new Vector3( 22f, 22f, 1f );
		else if( JobID == 204 ) Name.transform.localScale = new Vector3( 21f, 23f, 1f );
		else if( JobID == 209 ) Name.transform.localScale = new Vector3( 20f, 22f, 1f );
		else if( JobID == 222 || JobID == 238 || JobID == 257  ) Name.transform.localScale = new Vector3( 17f, 22f, 1f );
		else if( JobID == 223 ) Name.transform.localScale = new Vector3( 19f, 24f, 1f );
		else if( JobID == 224 ) Name.transform.localScale = new Vector3( 18f, 23f, 1f );
		else if( JobID == 225 ) Name.transform.localScale = new Vector3( 16f, 22f, 1f );
		else if( JobID == 226 || JobID == 228 || JobID == 256  ) Name.transform.localScale = new Vector3( 14f, 22f, 1f );
		else if( JobID == 227 || JobID == 240 || JobID == 264  ) Name.transform.localScale = new Vector3( 20f, 24f, 1f );
		else if( JobID == 230 || JobID == 255  ) Name.transform.localScale = new Vector3( 16f, 22f, 1f );
		else if( JobID == 237 ) Name.transform.localScale = new Vector3( 23f, 24f, 1f );
		else if( JobID == 254 ) Name.transform.localScale = new Vector3( 19f, 24f, 1f );
		else if( JobID == 258 ) Name.transform.localScale = new Vector3( 15f, 22f, 1f );
		else Name.transform.localScale = new Vector3( 24f, 24f, 1f );

		// Uses iconJob, so a transformed character shows the offset id's text.
		PopularName.text = GoeDataTableManager.Instance.GetText( iconJob );
	}	


	public void TapMenu(){
		// In other party modes the tap does nothing, and the label and mask stay unchanged.
		if( PartyScene.GetPartyType() != GoePartyScene.PARTY_TYPE.NPC ) return;
		string text = GoeDataTableManager.Instance.GetText( 4000088 );
		NumberLabel.text = text;
		Mask.enabled = true;
		// The marker is set before the scene is told which NPC was chosen.
		PartyScene.TapMenu( NPCID );
	}

	public void SelectMenu()
	{
		// This is the same marker as in TapMenu, but with no party-mode check and no call to the
		// scene.
		string text = GoeDataTableManager.Instance.GetText( 4000088 );
		NumberLabel.text = text;
		Mask.enabled = true;
	}

	public void EraseCheckMark()
	{
		NumberLabel.text = string.Empty;
		Mask.enabled = false;
	}
}
