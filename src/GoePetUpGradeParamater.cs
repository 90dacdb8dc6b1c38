/*
 * Holds the state of a Unity component for an upgrade screen. Its members are all fields:
 * references to NGUI labels, sprites, scroll bars, panels, tweens, dialogs and skill managers,
 * plus layout constants, input and effect flags, before and after levels, and item and icon
 * collections. Nothing here reads or writes them, so each field starts at its initializer or at
 * its type's default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;
using GameDataEditor;


public class GoePetUpGradeParamater : MonoBehaviour
{
	public UILabel ItemName;

	public UILabel MaxEXP;
	public UILabel NowEXP;
	public UILabel Slash;

	public UILabel MaxPoint;
	public UILabel NowPoint;
	public UILabel PointSlash;
	
	public UILabel TotalCoin;
	public UILabel HaveCoin;
	public UILabel AtkLabel;
	public UILabel HPLabel;

	public UILabel LVBefore;
	public UILabel LVAfter;
	public UILabel SkillLVBefore;
	public UILabel SkillLVAfter;
	
	public UILabel NowLevel;
	public UILabel UpLevel;
	
	public UISprite MaterialIconBase;
	public UISprite SecondMask;

	public UIScrollBar ListScrollBar;
	public UIScrollBar MaterialScrollBar;

	public GoeScrollBarController ListScrollBarController;
	public GoeScrollBarController MaterialScrollBarController;

	public GoeRangeSpecification ListRange;
	public GoeRangeSpecification MaterialRange;
	
	protected GoeItemIcon ItemIconScr;
	
	public GameObject IconBase;
	public GameObject ListOffset;
	public GameObject MaterialOffset;

	public GameObject upgradePerformPrefab;

	public GameObject SuccesObject;
	public GameObject BigSuccesObject;
	public GameObject LevelUpObject;
	public GameObject SkillLevelUpObject;
	public BoxCollider SecondMaskCollider;
	
	protected GameObject ItemIcon;
	
	public GoeItemEquipUpgrade EquipScene;
	public GoeItemEquipChange EquipChange;
	public GoePetChange PetChange;
	public GoePetMaterialSetDialog MaterialSetDialog;
	public GoeItemEquipCheckDialog EquipDialog;
	public GoeUpGradeConfirmationDialog UpGradeConfirmationDialog;
	
	public UIPanel ListParentPanel;
	public UIPanel MaterialParentPanel;
	
	public GoeObjectRangeCheckController RangeCheckController;
	
	public GoeMaskAnimation ma;
	
	public TweenScale[] SuccsessScale;
	public TweenScale[] BigSuccsessScale;
	public TweenScale[] LevelUpTween;
	public TweenRotation[] SkillLevelUpRotation;
	public TweenScale[] SkillLevelUpTween;
	public TweenPosition UpGradeConfirmation;

	public BriterenSkillManager2 SkillManager;
	public BriterenSkillManager2[] SkillManager2;

	/// <summary>
	/// Every wait flag starts true; the four arrays hold 4, 6, 7 and 7 entries, so any index used
	/// with one of them must stay below that array's own count.
	/// </summary>
	protected bool[] SuccsessWaitFlag = { true, true, true, true };
	protected bool[] BigSuccsessWaitFlag = { true, true, true, true, true, true };
	protected bool[] LevelUpWaitFlag = { true, true, true, true, true, true, true };
	protected bool[] SkillLevelUpWaitFlag = { true, true, true, true, true, true, true };
	
	/// <summary>
	/// Starts as an empty list rather than null, so it can be added to or counted at once.
	/// </summary>
	protected List<GoeItemClass> ItemDataList = new List<GoeItemClass>();

	/// <summary>
	/// Hashtable and ArrayList store object, so entries read back need a cast, and a Hashtable
	/// lookup of a missing key returns null instead of throwing.
	/// </summary>
	protected Hashtable ItemIconScript = new Hashtable();
	protected ArrayList ItemIconList = new ArrayList();
	protected Hashtable MaterialItemList = new Hashtable();
	protected ArrayList MaterialIconList = new ArrayList();
	protected ArrayList StockAfterSetLidt = new ArrayList();
	
	/// <summary>
	/// These are public, so Unity serializes them, and values saved with the scene or prefab
	/// replace 118, -123 and 4; the protected layout fields below are not serialized, so a new
	/// instance starts from their initializers.
	/// </summary>
	public float IconXOffset = 118.0f;
	public float IconYOffset = -123.0f;
	public int ListXnum = 4;

	public float MaterialIconXOffset = 115.0f;
	
	/// <summary>
	/// Starts at zero; as a field rather than a local, it keeps its value from one frame to the
	/// next.
	/// </summary>
	protected Vector3 velocity = Vector3.zero;
	
	protected int FontSize = 14;
	
	protected int SlashPos = 127;
	protected int NowExpPos = 118;
	
	/// <summary>
	/// Each of these two-entry arrays offers one value at index 0 and one at index 1, so any index
	/// used to read them must be 0 or 1.
	/// </summary>
	protected int[] ptSlashPos = new int[]{ -103, 149 };
	protected int[] ptNowExpPos = new int[]{ -122, 130 };
	
	protected float[] ListDrawSize = new float[]{ 3.5f, 2.0f };
	protected float[] MAterialListDrawSize = new float[]{ 3.0f, 4.0f };
	
	/// <summary>
	/// Public arrays are serialized too, so inspector data may replace these start positions or
	/// change how many there are.
	/// </summary>
	public Vector3[] IconStartPos = new Vector3[]{new Vector3(62.0f, -60.0f, -100.0f), new Vector3(-187.0f, 150.0f, -100.0f)};
	public Vector3[] MaterialIconStartPos = new Vector3[]{new Vector3(-110.0f, -7.0f, -200.0f), new Vector3(-169.0f, -7.0f, -250.0f)};

	protected Vector4[] ItemListPanelClipRange = new Vector4[]
	{
		new Vector4(-10.0f, 13.0f, 480.0f, 374.0f), new Vector4(-7.0f, 17.0f, 475.0f, 235.0f),
	};
	protected Vector4[] MaterialListPanelClipRange = new Vector4[]
	{
		new Vector4(0.0f, 0.0f, 340.0f, 170.0f), new Vector4(0.0f, 0.0f, 465.0f, 160.0f),
	};
	
	protected enum SORT_TYPE
	{
		ASCENDING,
		DESCENDING,
		TUTORIAL,
	}
	
	public bool UpGradePosting = false;
	public bool DrawUpGradeEffect = false;
	public bool DrawPetUpGradeConfirmation = false;
	
	protected int SelectItemMasterDataId = 0;
	
	/// <summary>
	/// Null until assigned, like the other reference fields without initializers; the int fields
	/// without initializers start at 0.
	/// </summary>
	protected GoeInventoryInfo SelectItemInfo;
	
	/// <summary>
	/// Begins as ASCENDING, the first member of SORT_TYPE.
	/// </summary>
	protected SORT_TYPE SortType = SORT_TYPE.ASCENDING;
	
	protected bool DownInput = false;
	protected bool vMove = false;
	
	protected bool MaterialDownInput = false;
	protected bool MaterialvMove = false;
	
	protected bool UpgradeItemLVUP = false;
	
	protected int AfterGageValue = 0;
	
	protected int BeforeLevel;
	protected int AfterLevel;
	protected int BeforeSkillLevel;
	protected int AfterSkillLevel;
	
	protected Vector3 TapListPos = new Vector3(0.0f, 0.0f, 0.0f);
	protected Vector3 MovePos = new Vector3(0.0f, 0.0f, 0.0f);
	protected Vector3 MaterialMovePos = new Vector3(0.0f, 0.0f, 0.0f);

	protected int ClickItemID;
	protected int SelectItemID;
	
	protected int NextLevelGage = 0;
	protected int NowLevelGage = 0;
	
	protected int GUIType = 0;

	protected Vector3 MaterialOffsetStartPos;
}
