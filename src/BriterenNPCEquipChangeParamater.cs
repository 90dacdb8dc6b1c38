/*
 * Base component that holds the serialized references and shared state for the equipment change
 * list. BriterenNPCEquipChangeMove derives from it and changes this state in response to touch
 * input, so these fields are read and written across both classes.
 */
using UnityEngine;
using System.Collections;


// 装備変更一覧シーン
public class BriterenNPCEquipChangeParamater : MonoBehaviour {
	//--------------------------------------------------------
	// defined here
	protected enum SORT_TYPE {
		ASCENDING,
		DESCENDING,
	}
	/// <summary>
	/// Axis of the current drag: NONE until classified, H pages the list and V scrolls it.
	/// </summary>
	protected enum MOVETYPE {
		NONE,
		H,
		V,
	}
	
	//--------------------------------------------------------
	// attributes

	public UILabel			ItmeName;
	public UILabel			ItmeParam;
	public UILabel			NowExp;
	public UILabel			MaxExp;
	public UILabel			Slash;
	public GoeRangeSpecification		Range;
	public UISprite			NonWeaponIcon;
	
	protected GoeItemIcon	EquipItemIconScr;
	protected SORT_TYPE		SortType = SORT_TYPE.DESCENDING;

	protected ArrayList		ItemDataList	= new ArrayList();
	protected ArrayList		TransItemDataList = new ArrayList();
	protected Hashtable		ItemIconScript	= new Hashtable();
	protected ArrayList		ItemIconList = new ArrayList();
	
	protected GameObject	EquipItemIcon;
	
	public GameObject		Offset;
	public GameObject		ZokuseiPlatePrefab;
	public GameObject		EquipItemIconBase;
	public GameObject		RemoveIcon;
	
	public GameObject[]		Arrow;
	
	protected GameObject	ZokuseiPlate;
	protected GoeZokuseiPlate	ZokuseiPlateScr;
	
	public GoeNPCEquipChange Mine;
	public BriterenNPCUpgradeEquipScene Parent;
	public BriterenNPCItemConfirmationDialog ItemConfirmationDialog;
	public UIPanel ListParentPanel;

	public float			IconXOffset		= 118;	// スクロール1ブロックの長さ
	public float			IconYOffset		= -123;	// スクロール1ブロックの長さ
	
	public NorvaLixRouletteIcon cIcon;
	public BriterenNPCRemoveIcon RemoveIconScr;
	
	protected GoeNPCSortClass SelectClass;

	public int				GUIType;

	public int[]			ListXnum		= {6, 4};
	
	/// <summary>
	/// Set by SceneTap and cleared by the first move event, which then classifies the drag.
	/// </summary>
	protected bool			DownInput;
	protected bool openRank6;
	protected bool vMove;
	protected bool NotTransItem;
	protected MOVETYPE MoveType;
	protected int ClickItemID;
	protected Vector3 MovePos;
	protected Vector3 TapListPos;
	protected Vector3 velocity = Vector3.zero;
	
	public Vector3[]		IconStartPos	= {new Vector3( 62, -60, -100), new Vector3(-187, 90, -100)};
	public Vector3[]		ZokuseiPos	= {new Vector3( 0, 20, -100), new Vector3( 0, 115, -100)};
	
	/// <summary>
	/// Horizontal drag distance accumulated since the last StartMoveList, which resets it to 0; a
	/// size over 100 changes page.
	/// </summary>
	protected float			MoveOffset;
	protected bool EquipDefaultWeapon = false;
	
	//一つスクロールしたときどが動くUIのTween
	public TweenPosition FrameTween;
	
	protected Vector4[] PanelClipRange = new Vector4[]{new Vector4(0, -97, 768, 300),	// 横用。
													   new Vector4(0, -145, 480, 565)};	// 縦用。

	/// <summary>
	/// Current page index, wrapped into 0 to MaxIndex-1 on every change.
	/// </summary>
	protected int NowIndex;
	protected int MaxIndex;
	/// <summary>
	/// True while the list slide animation runs; it blocks taps, drags and further slides until the
	/// coroutines clear it.
	/// </summary>
	protected bool isMoveList = false;

	public string sePath;
	public float volume = 1;
	public float pitch = 1;

	//ぼかしがかかったときの誤爆防止に
	public float tapApprovalTime;
	public float tapApprovalDistance;
	/// <summary>
	/// Press position and time from SceneTap, compared on release to tell a tap from a drag.
	/// </summary>
	protected Vector3 pressPosition;
	protected float pressTime { get; set; }
	//ぼかしがかかったときの誤爆防止に

	protected int FontSize = 14;
	protected int SlashPos = 128;
	protected int NowExpPos = 120;
	protected GoeNPCWeaponClass.NPCWeaponStr WeaponScr;
}
