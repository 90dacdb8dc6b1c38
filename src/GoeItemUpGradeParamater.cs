/*
 * Holds the Unity inspector references, layout constants and selection state for an item upgrade
 * screen that shows a scrolling grid of item icons beside a scrolling row of material icons. Many
 * layout values come as parallel two-element arrays (start positions, clip ranges, draw sizes, row
 * counts, label positions), so a single index picks one consistent set. The grid is laid out from
 * a start position plus fixed column and row spacing. Icon data and scripts sit in generic and
 * non-generic collections side by side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeItemUpGradeParamater : MonoBehaviour {
	//===========================================================
	public UILabel ItemName;
	public UILabel Param;
	public UILabel PrincessParam;
	public UILabel EXP;
	public UILabel Point;
	public UILabel TotalCoin;
	public UILabel HaveCoin;
	public UISprite TypeIcon;
	public UISprite MaterialIconBase;
	public UISprite SecondMask;
	public UIScrollBar ListScrollBar;
	public UIScrollBar MaterialScrollBar;
	public GoeScrollBarController ListScrollBarController;
	public GoeScrollBarController MaterialScrollBarController;
	public GoeRangeSpecification ListRange;
	public GoeRangeSpecification MaterialRange;
	protected GoeItemIcon ItemIconScr;
	public GoePrincessParam PrincessParamDress;
	public UILabel PrincessSkillName;
	public UILabel NeedKickCount;

	//YES or WHITE Base
	public GameObject IconBase;
	//IconArea
	public GameObject ListOffset;
	public GameObject MaterialOffset;
	//アニメーション用のPrefab保持
	public GameObject upgradePerformPrefab;
	//リストのサイズ
	public float IconXOffset = 118.0f;
	public float IconYOffset = -123.0f;
	/// <summary>
	/// Columns per row in the item grid; with 4 columns, item index 9 falls in row 2, column 1
	/// (zero based).
	/// </summary>
	public int ListXnum =4;
	/// <summary>
	/// Two row counts, 6 and 4, paired by index with the other two-entry layout arrays.
	/// </summary>
	public int[] CreateAreaYnum = new int[]{6,4}; 

	public float MaterialIconXOffset = 115;

	protected Vector3 velocity = Vector3.zero;

	protected int FontSize = 14;
	protected int ptFontSize = 16;

	protected int SlashPos = 127;
	protected int NowExpPos = 118;
	/// <summary>
	/// Each pair holds two x positions, and the second array mirrors the first at a similar offset.
	/// </summary>
	protected int[] ptSlashPos = new int[]{-103,149};
	protected int[] ptNowExpPos = new int[]{-122,130};
	
	//tweenPosの値
	protected float[] ListDrawSize = new float[]{3.5f,2.0f};
	/// <summary>
	/// Its entries come in a different order from ListDrawSize, so index the two arrays separately.
	/// </summary>
	protected float[] MAterialListDrawSize = new float[]{3.0f,4.0f};

	//アイテム情報格納
	protected List<GoeItemClass> ItemDataList = new List<GoeItemClass>();
	//アイテムスクリプト格納
	protected Hashtable ItemIconScript = new Hashtable();
	/// <summary>
	/// Hashtable and ArrayList hold object values, so reads need a cast back to the stored type.
	/// </summary>
	protected ArrayList ItemIconList= new ArrayList();
	protected Hashtable MaterialItemList = new Hashtable();
	protected ArrayList MaterialIconList= new ArrayList();

	/// <summary>
	/// Keyed by int, so adding an existing key throws, while assigning through the indexer replaces
	/// the entry.
	/// </summary>
	protected Dictionary<int, GoeItemIcon> dicItemIcon = new Dictionary<int, GoeItemIcon>();

	//アイコンが一番最初に表示されている場所
	public Vector3[] IconStartPos = new Vector3[]{
													new Vector3(62.0f,-60.0f,-100.0f),
													new Vector3(-187.0f,150.0f,-100.0f)
													};
	/// <summary>
	/// The two entries use different z depths, unlike IconStartPos, where both share -100.
	/// </summary>
	public Vector3[] MaterialIconStartPos = new Vector3[]{
															new Vector3(-110.0f,-7.0f,-200.0f),
															new Vector3(-169.0f,-7.0f,-250.0f)
															};

	//表示状態判定に用いるClip位置情報
	//Clip位置
	protected Vector4[] ItemListPanelClipRange = new Vector4[]{
																 new Vector4(-10.0f,0.0f,480.0f,375.0f),
																 new Vector4(-7.0f,-6.0f,475.0f,240.0f)
															    };
	/// <summary>
	/// NGUI clip ranges are read as center x, center y, width and height.
	/// </summary>
	protected Vector4[] MaterialListPanelClipRange = new Vector4[]{
																	 new Vector4(0.0f,0.0f,366.0f,170.0f),
																	 new Vector4(0.0f,0.0f,465.0f,160.0f)
																 };
	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

	//-----------------------------------------------------------
	//YES--------------------------------------------------------
	protected Vector3 NormalItemNamePos = new Vector3(-74.0f,33.0f,-100.0f);
	protected Vector3 NormalParamPos	= new Vector3(0.0f,-27.0f,0.0f);
	protected Vector3 NormalEXPPos      = new Vector3(0.0f,-32.0f,0.0f);
	protected Vector3 NormalItemIconPos = new Vector3(-133.0f,0.0f,-100.0f);
	//スキル------------------------------------------------------
	protected Vector3 SkillItemNamePos         = new Vector3(-74.0f,57.0f,-100.0f);
	protected Vector3 SkillItemIconPos  = new Vector3(-133.0f,-11.0f,-100.0f);
	//--------------------------------------------------------------
	//スキル押下時に入れ替えるパラメーター
	//アイテム名
	public GameObject ItemNameTOP;
	//パラメーター
	public GameObject ParamTOP;
	//次のLvまで
	public GameObject EXPTOP;

	//スキル取得　スキル名
	public GameObject SKillNameTOP;
	//取得数
	public GameObject KickCountTOP;

	public BoxCollider SecondMaskCollider;



	//装備シーン用変数
	//---------------------------------------------
	public GameObject SortFilterPrefab;
	public GameObject SortFilter;
	//アイテム用の元とするオブジェクト保存
	protected GameObject ItemIcon;

	//装備シーンクラス
	public GoeItemEquipUpgrade EquipScene;
	public GoeItemEquipChange EquipChange;
	public GoeMaterialSetDialog MaterialSetDialog;
	public GoeItemEquipCheckDialog EquipDialog;
	public GoeUpGradeConfirmationDialog UpGradeConfirmationDialog;

	//時計のアレの場所判定に必要なPanel
	public UIPanel ListParentPanel;
	public UIPanel MaterialParentPanel;

	//Popup
	public GoeCostOffPopUp CostOffPopUp;
	public GoeObjectRangeCheckController RangeCheckController;
	public GoeMaskAnimation ma;
	public GoeSortController SortController;

	/// <summary>
	/// Each member has an explicit value, so casting 0, 1 or 2 back to SORT_TYPE gives the matching
	/// member.
	/// </summary>
	protected enum SORT_TYPE{
		ASCENDING		= 0,
		DESCENDING		= 1,
		TUTORIAL		= 2,
	}

	protected GoeInventoryInfo SelectItemInfo;

	//ソートのタイプをASCENDING（昇順）で初期化
	protected SORT_TYPE SortType				= SORT_TYPE.ASCENDING;
	//押下用フラグ
	protected bool DownInput					= false;
	//移動フラグ
	protected bool vMove						= false;
	//MaterialItemsの場合-----------------------
	protected bool MaterialDownInput			= false;
	protected bool MaterialvMove				= false;
	/// <summary>
	/// Starts at zero and stays there until set elsewhere.
	/// </summary>
	protected int AfterGageValue = 0 ;

	protected bool UpgradeItemLVUP = false;	

	//アップグレード路時かどうか判定
	public bool UpGradePosting = false;
	public bool DrawUpGradeEffect = false;

	protected GoeDeckInfo SelectDeckInfo;

	protected int MainCategory = 0;

	protected Vector3 TapListPos;

	protected Vector3 MovePos;
	protected Vector3 MaterialMovePos;
	//クリックしたアイテムのIDを格納
	protected int ClickItemID =0 ;
	//選択したアイテムのIDを格納
	protected int SelectItemID = 0;

	//次のレベルに到達するのに必要な経験値
	protected int NextLevelGage = 0;
	/// <summary>
	/// Selects between layouts by number, with zero as the default.
	/// </summary>
	protected int GUIType = 0;
	//強化素材を格納するオフセットを保持
	protected Vector3 MaterialOffsetStartPos;
}
