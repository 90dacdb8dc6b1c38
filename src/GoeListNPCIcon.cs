/*
 * Fills one grid entry from a collection record and turns a short, still press into a preview
 * request. Owned entries show name, job, level, and power and heart taken from base status for the
 * job and level, with the transmigration flag from a weapon resolved to match the job. Unowned
 * entries show placeholders and disable the collider. A release counts as a tap only when both the
 * hold time and the pointer travel are under the configured limits.
 */
using UnityEngine;

public class GoeListNPCIcon : MonoBehaviour {
	/// <summary>
	/// Tiles per row in the icon texture: iconid 10 gives x offset 2/8 = 0.25 and y offset 1/8 =
	/// 0.125, applied as (0.25, -0.125).
	/// </summary>
	private const int	iconTextureYokoCount	= 8;
	
	public UIButtonMessage TapTarget;

	public GoeCollectionObjectInfo Data { get; set; }

	GoeListNPCCollection ListNPCCollection;
	public BoxCollider npcButtonCollider;
	public Renderer	iconCharacterRenderer;
	public UILabel          labelNpcJobName;
	public UILabel          labelNpcName;
	public UILabel          labelLv;
	public UILabel          labelPower;
	public UILabel          labelHeart;
	public NorvaLixRouletteIcon Icon;

	public string	sePath;

	public float 			volume = 1.0f;	// 音量
	public float 			pitch = 1.0f;	// 音程
	
	public float tapApprovalTime;
	public float tapApprovalDistance;

	private Vector3 pressPosition;
	private float pressTime { get; set; }

	/// <summary>
	/// When possessionFlag is set, dataObject is read as GoeInventoryInfo; parent becomes the
	/// target of TapTarget's messages.
	/// </summary>
	public void SettingIconList( GoeCollectionObjectInfo objectInfo, GameObject parent, GoeListNPCCollection _ListNPCCollection ) {
		Data = objectInfo;
		ListNPCCollection = _ListNPCCollection;

		if ( objectInfo.possessionFlag ) {
			GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");

			GoeInventoryInfo inv = objectInfo.dataObject as GoeInventoryInfo;

			int jobId = inv.itemId;
			int nameTextId = table.GetIntFromId( inv.itemId, "text" );

			labelNpcName.text = GoeDataTableManager.Instance.GetText(nameTextId);
			// These three job ids get a narrower name label; all others use 24 by 24.
			if( jobId == 226 || jobId == 228 || jobId == 256 )
			{
				labelNpcName.transform.localScale = new Vector3(22,24,1);
			}
			else
			{
				labelNpcName.transform.localScale = new Vector3(24,24,1);
			}
			labelNpcJobName.text = GoeDataTableManager.Instance.GetText(jobId);
			labelLv.text = inv.itemLevel.ToString();

			int	power   = 0;
			int	spd     = 0;
			int	heart   = 0;

			bool isTrans	= false;

			// If the weapon id is in the table and its category's transmigration state differs
			// from the job's, it is swapped for the default weapon of the matching kind.
			int	weapenId = GoeGenericFunction.Instance.GetNPCWeapon(jobId, inv.itemLevel);
			if (table.ContainsId(weapenId)) {
				int weaponCategory = table.GetIntFromId(weapenId, "category");

				if (GoeGenericFunction.Instance.CheckTransJobCategory(jobId)) {
					// 転生NPCの場合、転生武器か調べる
					if (!GoeGenericFunction.Instance.CheckTransJobCategory(weaponCategory)) {
						// 正規武器じゃないシステム武器がきたら正規の武器のライブラリIDを取得する
						weapenId = GoeGenericFunction.Instance.GetNPCDefaultWeapon(jobId, inv.itemLevel, true);
					}
				} else {
					// 未転生NPCの場合、転生武器なのか調べる
					if (GoeGenericFunction.Instance.CheckTransJobCategory(weaponCategory)) {
						// 正規武器なのに転生武器がきたら未転生の正規武器のライブラリIDを取得する
						weapenId = GoeGenericFunction.Instance.GetNPCDefaultWeapon(jobId, inv.itemLevel, false);
					}
				}
			}

			// The flag comes from the final weapon id and selects which base status
			// GetCharacterBaseStatus returns.
			isTrans = GoeGenericFunction.Instance.CheckTransmigrationItem(weapenId);
			GoeUserStatusManager.Instance.GetCharacterBaseStatus(jobId, inv.itemLevel, out power, out spd, out heart, isTrans);

			labelPower.text = power.ToString();
			labelHeart.text = heart.ToString();
			
			Icon.SetIconJob(jobId, true);
			// The attribute is shown only when CheckOpenRank6 holds; -1 clears it.
			if( GoeGenericFunction.Instance.CheckOpenRank6() ) {
				Icon.SetAttribute( GoeGenericFunction.Instance.GetCharaAttributeID(jobId) );
			}
			else {
				Icon.SetAttribute( -1 );
			}

			npcButtonCollider.enabled = true;

		} else {
			Icon.SetIconJob(0, true);

			labelNpcJobName.text = "????";
			labelNpcName.text = "????";
			labelLv.text = "-";
			labelPower.text = "-";
			labelHeart.text = "-";
			
			Icon.SetAttribute( -1 );

			npcButtonCollider.enabled = false;
		}
		TapTarget.target = parent;
	}

	public void SetIcon(int iconid){
		if(iconCharacterRenderer == null)
		{
			return;
		}
		Material mat = iconCharacterRenderer.material;
		float iconOffsetX = 1.0f/iconTextureYokoCount;
		float tx = ((iconid%iconTextureYokoCount) * iconOffsetX);
		float ty = ((iconid/iconTextureYokoCount) * iconOffsetX);
		mat.SetTextureOffset ("_MainTex", new Vector2 (tx, -ty));
	}
		
	void TapNpcIcon () {
		if ( ListNPCCollection.ListScene.WaitTween ) {
			return ;
		}

		GoeInventoryInfo inventoryinfo = Data.dataObject as GoeInventoryInfo;
		ListNPCCollection.EnablePreview( inventoryinfo );
		GoeSoundManager2.Instance.PlayAssetSe( sePath, volume, pitch );
	}

	void TapPress () {
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}

	void TapRelease () {
		// 時間と距離から正当性を確認
		if ( ( Time.time - pressTime ) < tapApprovalTime && Vector3.Distance( pressPosition, Input.mousePosition ) < tapApprovalDistance ) {
			TapNpcIcon();
		}
	}

	/// <summary>
	/// Ids above 600 are returned as they are; others keep the last two digits, so 314 gives 14 and
	/// 601 gives 601.
	/// </summary>
	int GetJobId (int itemId) {
		if ( itemId > 600 ) {
			return itemId;
		}
		return ( itemId % 100 );
	}
}
