/*
 * Holds the inspector references and shared state for a paged item collection screen: scroll bar,
 * arrow buttons, frame prefabs, preview objects with their tweens, and protected fields for page
 * index, drag and flick state and item lists grouped by key. Its only logic hands out the stored
 * item preview script.
 */
using System.Collections.Generic;
using UnityEngine;

public class BriterenListItemCollectionParamater : MonoBehaviour
{
	/// <summary>
	/// States the screen can be in, kept in NowProgress: the list itself or one of three preview
	/// kinds.
	/// </summary>
	public enum COLLECTION_ITEM_PROGRESS
	{
		CIP_LIST,
		CIP_ITEM_PREVIEW,
		CIP_SKILL_PREVIEW,
		CIP_SUPPORTER_PREVIEW
	}

	/// <summary>
	/// Values for MoveType and lockType.
	/// </summary>
	public enum MOVETYPE
	{
		NONE,
		H,
		V
	}

	public enum ARROW_BUTTON
	{
		RIGHT,
		LEFT
	}

	public UIScrollBar horizontalScrollBar;

	public UISprite ScrollBarFront;

	public TweenPosition tPotision;

	public UILabel labelItemCount;

	public UnityEngine.GameObject buttonArrowRight;

	public UnityEngine.GameObject buttonArrowLeft;

	public UnityEngine.GameObject[] framePrefab;

	public UnityEngine.GameObject frameTop;

	/// <summary>
	/// Collection entries grouped under an int key, each key holding its own list of entries.
	/// </summary>
	protected Dictionary<int, List<GoeCollectionObjectInfo>> itemList = new Dictionary<int, List<GoeCollectionObjectInfo>>();

	protected int BackGroundSize = 558;

	protected int PagePointSize = 35;

	protected List<BriterenListItemFrame> listFrame = new List<BriterenListItemFrame>();

	protected List<UnityEngine.GameObject> listObjectFrame = new List<UnityEngine.GameObject>();

	public UnityEngine.GameObject ItemPreviewPrafab;

	protected UnityEngine.GameObject ItemPreviewObject;

	protected int itemCount;

	protected int maxItemCount;

	public GoeListScene ListScene;

	public GoeListItemCollection ListItemCollection;

	public GoeListItemPreView ItemPreView;

	public GoePetPreView PetPreView;

	protected GoeSlotScene2ItemPreView ItemPreViewScr;

	protected int CreateCount;

	protected int GUIType;

	protected Vector3 MovePos;

	public bool IsStop;

	protected bool IsFlick;

	protected bool vMove;

	protected bool DownInput;

	protected bool IsMove;

	protected bool IsDelay;

	/// <summary>
	/// Current movement state, of the same enum as lockType so the two can be compared.
	/// </summary>
	protected BriterenListItemCollectionParamater.MOVETYPE MoveType;

	protected BriterenListItemFrame nowListFrame;

	public BriterenListItemCollectionParamater.MOVETYPE lockType;

	protected List<int> categorylist = new List<int>();

	protected List<int> keylist = new List<int>();

	protected List<int> haveSortlist = new List<int>();

	public float intervalPosition;

	public float XOffset;

	protected Vector3 velocity = Vector3.zero;

	protected float MoveOffset;

	/// <summary>
	/// NowIndex and OldIndex are public so other components can read which page is current and
	/// which was current before.
	/// </summary>
	public int NowIndex;

	public int OldIndex;

	protected int listCount;

	public BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS NowProgress
	{
		get;
		set;
	}

	public GoeInventoryInfo NowItemInventoryInfo
	{
		get;
		set;
	}

	protected bool CreateFrameBarChange
	{
		get;
		set;
	}

	public UnityEngine.GameObject objectItemPreview;

	public TweenPosition tweenPreview;

	public TweenPosition tweenPreviewBackButton;

	public UIAnchor anchorPreviewBackButton;

	public UnityEngine.GameObject objectPetPreview;

	public TweenPosition tweenPetPreview;

	public TweenPosition tweenPetPreviewBackButton;

	/// <summary>
	/// Returns the protected preview script reference as it stands, which may be null if nothing
	/// has set it.
	/// </summary>
	public GoeSlotScene2ItemPreView GetItemPreViewScr()
	{
		return this.ItemPreViewScr;
	}
}
