/*
 * Unity component that holds inspector-assigned NGUI labels, sprites, colliders, prefabs and
 * tweens, together with the layout constants and selection state of a scrolling item icon list.
 * Many layout values are two-entry arrays, one entry per layout, and they must be read with the
 * same index (0 or 1). The collections start empty. Plain int fields start at zero unless the
 * inspector sets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeItemEquipChangeParamater : MonoBehaviour {
	public UILabel ItmeName;
	public UILabel ItmeParam;
	public UILabel Exp;
	public UILabel PrincessAccseParam;
	public UILabel MainPrincessParam;
	public UILabel SubPrincessParam;
	public UILabel EXPTitle;
	public UILabel ItemCategoryLabel;
	public UILabel PrincessSkillName;
	public UILabel NeedKickCountLabel;
	public UILabel UpGradeAchievement;
	public UISprite ParamIcon;
	public UISprite MainPrincessIcon;
	public UISprite SubPrincessIcon;
	public UISprite ScrollbarFront;
	public UISprite ArrowR;
	public UISprite ArrowL;
	public UISprite SecondMask;
	public UISprite PrincessIcon;
	public UISprite NonAccseIcon;
	public UISprite SkillIconImage;

	public GoeRangeSpecification Range;
	public GoeNumberAnimationGUI[] poolEXPGUI;
	public UIAnchor TopRightAnchor;

	protected GoeItemIcon EquipItemIconScr;

	public BoxCollider ArrowRCollider;
	public BoxCollider ArrowLCollider;
	public BoxCollider ScrollBarCollider;
	public BoxCollider BockButtonCollider;
	public BoxCollider SecondMaskCollider;

	public GameObject ItemIconPrefab;
	public GameObject Offset;
	public GameObject ZokuseiPlatePrefab;
	public GameObject PlayerIcon;
	public GameObject EquipItemIconBase;
	public GameObject RemoveIconPrefab;
	public GameObject SortFilterPrefab;
	protected GameObject EquipItemIcon;
	protected GameObject ZokuseiPlate;
	protected GameObject RemoveIcon;
	public GameObject SortFilter;
	public GameObject NowEquipParamTOP;
	public GameObject NowEquipSkillTOP;

	public Transform poolEXPGUIRoot;
	public Transform NowEquipBGTrans;

	public GoeItemEquipUpgrade EquipScene;
	public GoeItemConfirmationDialog ItemConfirmationDialog;

	public TweenPosition ListTween;

	public UIScrollBar horizontalScrollBar;
	public GoeBackButton BackButtonScr;

	public TweenPosition[] ArrowTween;
	public UIPanel ListParentPanel;
	public NorvaLixRouletteIcon cIcon;

	public GoeObjectRangeCheckController RangeCheckController;
	protected GoeZokuseiPlate ZokuseiPlateScr;

	public GoeSortController	SortController;
	public GoeMaskAnimation ma;

	/// <summary>
	/// Values after ACCSE follow on implicitly, so PRINCESS is 2, PRINCESS_ACCSE is 3 and SUPPORTER
	/// is 4.
	/// </summary>
	public enum ITEM_CATEGORY {
		WEAPON = 0,
		ACCSE = 1,
		PRINCESS,
		PRINCESS_ACCSE,
		SUPPORTER
	}

	/// <summary>
	/// H and V take the implicit values 1 and 2.
	/// </summary>
	protected enum MOVETYPE { NONE = 0, H, V }

	// アイコンの縦横の間隔
	public	float	IconXOffset = 118.0f;
	/// <summary>
	/// Negative, so each new row sits below the previous one in Unity's upward y axis.
	/// </summary>
	public	float	IconYOffset = -123.0f;
	
	// アイコンインベントリ数
	public	int[]	ListXnum = { 6, 4 };
	/// <summary>
	/// Pairs with ListXnum by index: layout 0 is 6 wide by 5, and layout 1 is 4 wide by 7.
	/// </summary>
	public	int[]	CreateAreaYnum = { 5, 7 };
	protected Vector3 velocity = Vector3.zero;

	// アイテム選択用
	protected int SelectCategory;
	public GoeDeckInfo SelectDeckInfo;

	protected enum SORT_TYPE {
		ASCENDING,
		DESCENDING
	}

	/// <summary>
	/// Starts as descending until changed.
	/// </summary>
	protected SORT_TYPE	SortType = SORT_TYPE.DESCENDING;

	protected int BackGroundSize = 558;
	protected int PagePointSize = 35;
	/// <summary>
	/// Starts at -1, so its initial value differs from an ID of 0.
	/// </summary>
	protected int ClickItemID = -1;

	public	Vector3[]	IconStartPos = {
		new Vector3( 62.0f, -60.0f ,-100.0f),
		new Vector3(-187.0f, 115.0f ,-100.0f)
	};
	public Vector3[] ZokuseiPos = {
		new Vector3(0, 20, -100.0f),
		new Vector3(0, 130, -100.0f)
	};


	//-----------------------------------------------
	// データを入れる
	protected Hashtable ItemDataList = new Hashtable();

	// Categoryのソートリスト
	protected ArrayList CategoryList = new ArrayList();

	/// <summary>
	/// These non-generic collections store values as object, so every read needs a cast back to the
	/// stored type.
	/// </summary>
	protected Hashtable ItemCategoryCount = new Hashtable();
	protected Hashtable ItemIconScript = new Hashtable();
	protected ArrayList ItemIconList = new ArrayList();
	protected ArrayList UpGradeItemList = new ArrayList();

	protected List<GoeInventoryInfo> SupporterIDList = new List<GoeInventoryInfo>();


	public int PrincessAccseNo;
	public int EquipWeaponID;
	public int EquipAccseID;
	public int EquipPrincessID;
	/// <summary>
	/// Has no initializer, so it stays null until something assigns it.
	/// </summary>
	public int[] EquipPrincessAccseID;
	public int EquipSupporterID;


	// 左右の位置
	protected Vector3	MovePos;
	protected Vector3	TapListPos;
	protected float		MoveOffset = 0.0f;
	protected int		ListStartX = -395;
	protected int		MaxIndex = 0;
	protected int		NowIndex = 0;

	protected int		FontSize = 14;
	protected int		SlashPos = 127;
	protected int		NowExpPos = 120;

	protected bool		isMoveList = false;

	/// <summary>
	/// One scroll distance per layout, indexed the same way as ListXnum.
	/// </summary>
	protected int[]		ListMoveVal = {760,480 };

	// パラメータ
	protected Vector3 BGNormalScale = new Vector3( 350, 110.0f, 1 );
	protected Vector3 BGSkillScale = new Vector3( 626, 110.0f, 1 );
	protected Vector3 BGNormalPos = new Vector3( 0, 163.0f ,-20 );
	protected Vector3 BGSkillPos = new Vector3( -25, 163.0f ,-20 );

	protected Vector3 ParamNormalPos = new Vector3( 3, 0 , 0 );
	protected Vector3 ParamSkillPos = new Vector3( -166, 0, 0 );

	protected ITEM_CATEGORY 	ItemCategory;

	public int 		GUIType = 0;

	protected bool	DownInput = false;
	protected bool	openRank6 = false;

	/// <summary>
	/// The outer index selects the layout. The inner entry 0 has positive x and entry 1 has
	/// negative x. Each To value is 20 units further out than its From value, for example 245 to
	/// 265, so the tween pushes each arrow outward.
	/// </summary>
	protected Vector3[][]		ArrowTweenFrom = {
					new Vector3[]{ new Vector3( 245.0f, 143.0f, -50), new Vector3( -245.0f, 143.0f, -50) },
					new Vector3[]{ new Vector3( 260.0f, -125.0f, -50), new Vector3( -260.0f, -125.0f, -50) }
					};
	protected Vector3[][]		ArrowTweenTo = {
					new Vector3[]{ new Vector3( 265.0f, 143.0f, -50), new Vector3( -265.0f, 143.0f, -50) },
					new Vector3[]{ new Vector3( 280.0f, -125.0f, -50), new Vector3( -280.0f, -125.0f, -50) }
					};

	/// <summary>
	/// NGUI clip ranges are centre x, centre y, width, height. Layout 0 clips a 780 by 266 area
	/// centred at y -85.
	/// </summary>
	protected Vector4[]		PanelClipRange = {
					new Vector4( 0, -85.0f, 780, 266.0f ),
					new Vector4( 0, -115.0f, 475, 495.0f )
					};

	protected MOVETYPE	MoveType = MOVETYPE.NONE;
	protected bool		vMove = false;

	protected Dictionary<int,GoeItemIcon> dicItemIcon = new Dictionary<int, GoeItemIcon>();

	/// <summary>
	/// Created at declaration, so it is never null before first use.
	/// </summary>
	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();
}
