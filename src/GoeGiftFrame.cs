/*
 * Builds a scrolling grid of gift item icons from a list of GoeItemSortClass entries and connects
 * each icon to the shared GoeGiftSelect. The horizontal layout shows five columns by three visible
 * rows and the vertical one three by five. GUIType picks the matching counts and spacings. Range
 * callbacks from the scroll area are passed on to GiftSelect unless their type is NONE.
 */
using System.Collections;
using UnityEngine;

public class GoeGiftFrame : MonoBehaviour
{
	private ArrayList IconList = new ArrayList();
	private ArrayList ScriptList = new ArrayList();
	public GameObject ListBase;
	
	private ArrayList ItemList = null;
	public GameObject IconPrefab;
	public UIPanel Panel = null;
	private int[] XOffset = new int[]{146,147};
	private int[] YOffset = new int[]{124,125};
	public Vector3 StartPos;
	public GoeGiftSelect GiftSelect = null;
	public GoeRangeSpecification Range = null;
	public UIScrollBar ScrollBar;
	public GoeScrollBarController ScrollBarController;
	
	private int GUIType = 0;
	private int[] XListNum = new int[]{5,3};
	private int[] YListNum = new int[]{3,5};
	//リストを更新する
	public void UpdateFrame( ArrayList list )
	{
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
		{
			GUIType = 1;
		}
		
		ItemList = list;
		if( ItemList != null )
		{
			//ソートする
			ItemList.Sort();
			
			int i = 0;
			foreach(GoeItemSortClass Items in ItemList)
			{
				//プレハブを表示
				GameObject	instance = Instantiate( IconPrefab );
				if( instance != null )
				{
					GoeGiftIcon icon = instance.GetComponent<GoeGiftIcon>();
					icon.SetIcon( Items.itemId ,Items.itemLevel );
					icon.GiftSelect = GiftSelect;
					IconList.Add( instance );
					ScriptList.Add( icon );
					instance.transform.parent = ListBase.transform;
					instance.transform.localPosition = CreatePosition(i);
					instance.transform.localScale = Vector3.one;
					i++;
				}
			}
			
			CallBack.RangeCallBack CB = new CallBack.RangeCallBack( RangeCallBack );
			Range.cb = CB;
			Range.SetLimitClear();
			Range.SetLimitPos();
			// Rows are counted as i divided by the column count, plus one. For example, 10 icons
			// in the horizontal layout give 10/5+1 = 3.
			int ListLine = ((i/XListNum[GUIType])+1);
			ScrollBarController.SetScrollBar(ListBase.transform,ScrollBar,YListNum[GUIType],ListLine,false,Range.GetLimitPos(false));
		}
		else
		{
			ScrollBar.alpha = 0;
		}
	}
	
	//位置を作成する
	public Vector3 CreatePosition(int index)
	{
		// Index 7 in the horizontal layout lands in column 2 and row 1, so x moves right by 292
		// and y moves down by 124.
		Vector3 Temp = StartPos;
		Temp.x += XOffset[GUIType]*(index%XListNum[GUIType]);
		Temp.y -= YOffset[GUIType]*(index/XListNum[GUIType]);
		return Temp;
	}

	public void UpdatePanel( bool _state )
	{
		Panel.enabled = _state;
		//コライダーの状態も合わせる
		foreach( GoeGiftIcon data in ScriptList )
		{
			data.bCollider.enabled = _state;
		}
	}

	public void UpdateCheckRange( bool _state )
	{
		Range.StopCheckRange = _state;
	}


	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		if( type != GoeRangeSpecification.TYPE.NONE )
		{
			GiftSelect.RangeCallBack();
		}
	}
}
