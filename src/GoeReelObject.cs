/*
 * Drives one vertical number reel that a touch drags, flicks and snaps to a whole index. Awake
 * records the list's resting y and wires the range callback, and SetReel places the list at an
 * index. ReelTap starts a gesture, which the input events (subscribed only while enabled) then
 * move. A release or cancel snaps through CheckIndex, while a flick sets a target that Update
 * glides to before CheckIndex snaps; Update drops either glide whenever ListRange.reMove is set.
 */
using UnityEngine;
using P31RestKit;
using GameDataEditor;

public class GoeReelObject : MonoBehaviour
{
	public GoeRangeSpecification ListRange;
	
	public UISprite[] NumberImage;
	public UISprite[] Decoration;
	
	public GameObject ListOffset;
	
	private int NowIndex;
	private int MaxIndex;
	private float StartListPos;
	
	private bool DownInput = false;
	private bool vMove = false;
	private bool Adjustment = false;
	private bool isflick = false;
	
	private Vector3 MovePos = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 TapPos = new Vector3(0.0f, 0.0f, 0.0f);
	
	public float NumberSize = 50.0f;
	
	private Vector3 velocity = Vector3.zero;
	
	
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}
	
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	
	void Awake()
	{
		CallBack.RangeCallBack rc = new CallBack.RangeCallBack(FinRangeReMove);
		ListRange.cb = rc;
		
		// Read before any SetReel call moves the list, so it is the y of index 0, and every index
		// position is measured from it.
		StartListPos = ListOffset.transform.localPosition.y;
	}
	
	
	/// <summary>
	/// Example with MaxIndex 5 and ten number sprites: sprites 0 to 5 show, and decorations 6 to 9
	/// show in their place, so Decoration needs at least as many entries as NumberImage. Index 3
	/// with NumberSize 50 then sits at StartListPos + 150.
	/// </summary>
	public void SetReel(int num, int max)
	{
		NowIndex = num;
		MaxIndex = max;
		
		for(int i = 0; i < NumberImage.Length; i++)
		{
			if(i > MaxIndex)
			{
				NumberImage[i].gameObject.active = false;
			}
			else
			{
				NumberImage[i].gameObject.active = true;
			}
			
			if(i > MaxIndex)
			{
				Decoration[i].gameObject.active = true;
			}
			else
			{
				Decoration[i].gameObject.active = false;
			}
		}
		
		ListRange.SetLimitClear();
		ListRange.SetLimitPos();
		
		Vector3 sPos = ListOffset.transform.localPosition;
		sPos.y = NowIndex * NumberSize + StartListPos;
		ListOffset.transform.localPosition = sPos;
	}
	
	
	public void ReelTap()
	{
		DownInput = true;
		vMove = false;
		isflick = false;
		Adjustment = false;
		// TapPos lets CheckIndex tell a tap from a drag; clearing reMove lets Update move the list
		// again.
		TapPos = ListOffset.transform.localPosition;
		ListRange.reMove = false;
	}
	
	
	/// <summary>
	/// OVER_DOWN means pulled back at the low end, OVER_UP at the high end; NONE leaves the index as it
	/// is.
	/// </summary>
	public void FinRangeReMove(GoeRangeSpecification.TYPE type)
	{
		// Sets only NowIndex; the list's position is not touched here.
		if(type != GoeRangeSpecification.TYPE.NONE)
		{
			if(type == GoeRangeSpecification.TYPE.OVER_DOWN)
			{
				NowIndex = 0;
			}
			else if(type == GoeRangeSpecification.TYPE.OVER_UP)
			{
				NowIndex = MaxIndex;
			}
		}
	}
	
	
	void CheckIndex()
	{
		float PosTemp = Vector3.Distance(TapPos, ListOffset.transform.localPosition);
		
		// A move shorter than ClickCheckVal keeps the current index, so a tap only snaps the list
		// back. Otherwise, with StartListPos 0, NumberSize 50 and y 130, 130 / 50 = 2.6 rounds to
		// 3. Mathf.RoundToInt takes exact halves to the even number, so 2.5 gives 2; the result is
		// then clamped to 0..MaxIndex.
		if(Mathf.Abs(PosTemp) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
		{
			float tempY = ListOffset.transform.localPosition.y - StartListPos;
			
			float ReelAdjust = tempY / NumberSize;
			
			NowIndex = Mathf.RoundToInt(ReelAdjust);
			
			if(NowIndex < 0)
			{
				NowIndex = 0;
			}
			
			if(NowIndex > MaxIndex)
			{
				NowIndex = MaxIndex;
			}
		}
		
		// Only y is replaced, so x and z stay where they are; Update then eases toward this
		// target.
		MovePos = ListOffset.transform.localPosition;
		MovePos.y = NowIndex * NumberSize + StartListPos;
		Adjustment = true;
	}
	
	
	public int GetNowIndex()
	{
		return NowIndex;
	}
	
	
	/// <summary>
	/// Both phases share one velocity and stop within 0.001 units. A finished flick calls
	/// CheckIndex, which turns on Adjustment for the final snap over the following frames.
	/// </summary>
	void Update()
	{
		if(vMove == true)
		{
			if(ListOffset != null && ListRange.reMove == false)
			{
				ListOffset.transform.localPosition = Vector3.SmoothDamp(ListOffset.transform.localPosition, MovePos, ref velocity, 0.1f);
				
				if(Vector3.Distance(ListOffset.transform.localPosition, MovePos) <= 0.001f)
				{
					vMove = false;
					isflick = false;
					
					CheckIndex();
				}
			}
			else
			{
				vMove = false;
			}
		}
		
		if(Adjustment == true)
		{
			if(ListOffset != null && ListRange.reMove == false)
			{
				ListOffset.transform.localPosition = Vector3.SmoothDamp(ListOffset.transform.localPosition, MovePos, ref velocity, 0.1f);
				
				if(Vector3.Distance(ListOffset.transform.localPosition, MovePos) <= 0.001f)
				{
					Adjustment = false;
				}
			}
			else
			{
				Adjustment = false;
			}
		}
	}
	
	
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		// Only the y part of the delta is applied, and nothing clamps it here.
		if(DownInput == true)
		{
			Vector3 MoveTemp = ListOffset.transform.localPosition;
			
			MoveTemp.y += pos.y;
			
			ListOffset.transform.localPosition = MoveTemp;
		}
	}
	
	
	private void inputTouchUpEvent(Vector2 pos)
	{
		// Up, cancel and flick each clear DownInput, so only the first of them to arrive ends the
		// gesture.
		if(DownInput == false)
		{
			return;
		}
		
		DownInput = false;
		
		if(isflick == false)
		{
			CheckIndex();
		}
	}
	
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(DownInput == false)
		{
			return;
		}
		
		DownInput = false;
		
		if(isflick == false)
		{
			CheckIndex();
		}
	}
	
	
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(DownInput == false)
		{
			return;
		}
		
		DownInput = false;
		
		isflick = true;
		
		if(ListOffset != null)
		{
			vMove = true;
			
			MovePos = ListOffset.transform.localPosition;
			
			// The target lies beyond the current spot by the flick's y scaled by
			// EquipListFlickRatioY. With a ratio of 5, a y of 20 aims 100 further, which is two
			// numbers at size 50.
			MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
		}
	}
}
