/*
 * Fills one NPC cell of the collection from a GoeCollectionObjectInfo and turns a short, still
 * press into a preview request. Owned NPCs show their name, job, level and base power and heart
 * from the tables and the status manager, and their collider is enabled. Unowned ones show
 * placeholders and cannot be tapped. Button messages with no target are redirected to the list
 * control's object.
 */
using UnityEngine;

public class GoeCollectionNpcIconControl : GoeCollectionIconControl {

	private const int iconTextureYokoCount = (8);
	
	public BoxCollider npcButtonCollider;
	
	public Renderer iconCharacterRenderer;
	
	public UILabel labelNpcJobName;
	public UILabel labelNpcName;
	
	public UILabel labelLv;
	public UILabel labelPower;
	public UILabel labelHeart;
	public NorvaLixRouletteIcon Icon;
	
	public string sePath;
	public float volume = 1.0f;
	public float pitch = 1.0f;
	
	public float tapApprovalTime;
	public float tapApprovalDistance;
	
	private float pressTime { get; set; }
	private Vector3 pressPosition;
	
	public override void SettingIconList(GoeCollectionObjectInfo objectInfo)
	{
		
		base.SettingIconList(objectInfo);
		
		if ( objectInfo.possessionFlag )
		{
			GoeInventoryInfo inventoryInfo = objectInfo.dataObject as GoeInventoryInfo;
			// The job id is the last two decimal digits of the item id, so item 1203 gives job 3.
			int jobId = GetJobId(inventoryInfo.itemId);
			
			int itemTextId = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", inventoryInfo.itemId, "text" );
			labelNpcName.text = GoeDataTableManager.Instance.GetText(itemTextId);
			labelNpcJobName.text = GoeDataTableManager.Instance.GetText(jobId);
			
			labelLv.text = inventoryInfo.itemLevel.ToString();
			int intPower, intLife, intHeart;
			// The weapon for this job and level decides whether the transmigration flag is passed
			// to the base status lookup.
			int itemid = GoeGenericFunction.Instance.GetNPCWeapon(jobId, inventoryInfo.itemLevel);
			bool transmigration = GoeGenericFunction.Instance.CheckTransmigrationItem(itemid);
			GoeUserStatusManager.Instance.GetCharacterBaseStatus( jobId, inventoryInfo.itemLevel, out intPower, out intLife, out intHeart,transmigration);
			labelPower.text = intPower.ToString();
			labelHeart.text = intHeart.ToString();
			Icon.SetIconJob(jobId, true);
			
			int normalJobId = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(jobId);
			
			// An attribute is shown only once CheckOpenRank6 passes; -1 shows none.
			if(GoeGenericFunction.Instance.CheckOpenRank6())
				Icon.SetAttribute( GoeGenericFunction.Instance.GetCharaAttributeID(normalJobId));
			else
				Icon.SetAttribute( -1);
			
			npcButtonCollider.enabled = true;
		}
		else
		{
			Icon.SetIconJob(0, true);
			labelNpcJobName.text = "????";
			labelNpcName.text = "????";
			
			labelLv.text = "-";
			labelPower.text = "-";
			labelHeart.text = "-";
			Icon.SetAttribute(-1);
			
			npcButtonCollider.enabled = false;
		}
		
		UIButtonMessage[] buttomMessages = gameObject.GetComponents<UIButtonMessage>();
		foreach (UIButtonMessage buttonMessage in buttomMessages)
		{
			// Only empty targets are filled, so targets already set on the object stay.
			if (buttonMessage.target == null)
			{
				buttonMessage.target = CollectionListControl.gameObject;
			}
		}
	}
	
	/// <summary>
	/// Picks a cell in an 8 × 8 texture grid: column iconid % 8, row iconid / 8, each 0.125 wide.
	/// For example, 19 gives the offset (0.375, -0.25), with y negated.
	/// </summary>
	public void SetIcon(int iconid)
	{
		if (iconCharacterRenderer == null)
			return;
		
		Material mat = iconCharacterRenderer.material;
		
		float sizeoffset = 0.125f;
		
		float xoffset = ((iconid % iconTextureYokoCount)) * sizeoffset;
		float yoffset = ((iconid / iconTextureYokoCount)) * sizeoffset;
		
		mat.SetTextureOffset("_MainTex", new Vector2(xoffset, -yoffset));
	
	}
	
	private void TapNpcIcon()
	{
		GoeInventoryInfo inventoryInfo = Data.dataObject as GoeInventoryInfo;
		
		// Sends the inventory info to TopObject as the EnablePreview message.
		TopObject.SendMessage("EnablePreview", inventoryInfo);
		GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
	}
	
	private void TapPress()
	{
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}
	/// <summary>
	/// Counts as a tap only if the release comes within tapApprovalTime seconds of the press and
	/// within tapApprovalDistance screen pixels of where it started.
	/// </summary>
	private void TapRelease()
	{
		if (Time.time - pressTime < tapApprovalTime)
		{
			if (Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance)
			{
				TapNpcIcon();
			}
		}
	}
	private int GetJobId(int itemId)
	{
		return itemId % 100;
	}
}
