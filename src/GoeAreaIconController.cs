/*
 * Decides each frame whether one world-map area's icons should be visible, and switches them
 * together as a group. Update projects three points into UICamera viewport space: the area's
 * center and a point 600 units to each side of it. It then calls SetStateObject only when the
 * visibility result differs from DrawState, so DrawState always records the state that was last
 * applied. SetStateObject and DisableObject both walk the same object lists, which SetChildObject
 * and SetNormalAreaStageIcon can fill from this object's children.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GoeAreaIconController : MonoBehaviour
{
	public 	bool		isEvent = false;
	public 	Transform	Center;
	public 	Transform[]	ObjectList;
	public 	GameObject	Model;
	public  bool		DrawState = true;
	public 	GoeStageIcon 	EventStageIcon;
	public  GoeStageIcon[] NormalAreaStageIcon;
	public 	int 			AreaNO;
	public  bool		StartController = false;
	public GoeWorldMapEventBuffIconBase EventBuffIconBase = null;
	
	public BriterenAvatar SpecialRaid = null;
	public GameObject SpecialRaidIconRoot = null;
	
	// Update is called once per frame
	void Update () 
	{
		// Outside play mode, [ExecuteInEditMode] would run this in the editor too, so it returns
		// early. Until something sets StartController, the area is left untouched.
		if(!Application.isPlaying || !StartController)
			return;
		
		// While the tutorial is active and the finish-tutorial count is 0, every area except
		// number 1 keeps whatever state it already has.
		if( AreaNO != 1 && EventStageIcon.GetsManager().sTutorialManager.IsTutorial && GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
		{
			return;
		}
		
		// Areas beyond MaxAreaNum are hidden once. The DrawState check stops DisableObject from
		// running again on every frame.
		if(AreaNO > GoeDynamicStatusManager.Instance.MaxAreaNum)
		{
			if(DrawState)
				DisableObject();
			return;
		}
		
		Vector3 TR = Center.transform.localPosition + new Vector3(-600f,0f,0f);
		Vector3 TL = Center.transform.localPosition + new Vector3(600f,0f,0f);
		Vector3 PosTR = Vector3.zero;
		Vector3 PosTL = Vector3.zero;
		Vector3 CenterPos = Vector3.zero;
		
		// Event icons treat Center's local position as relative to the parent transform, while
		// normal icons treat it as relative to this transform.
		if(!isEvent)
		{
			PosTR = this.transform.TransformPoint(TL);
			PosTL = this.transform.TransformPoint(TR);
			CenterPos = this.transform.TransformPoint(Center.transform.localPosition);
		}
		else
		{
			PosTR = this.transform.parent.transform.TransformPoint(TL);
			PosTL = this.transform.parent.transform.TransformPoint(TR);
			CenterPos = this.transform.parent.transform.TransformPoint(Center.transform.localPosition);
		}
		
		Vector3 TRPos = GoeSceneManager.Instance.UICamera.WorldToViewportPoint(PosTR);
		Vector3 TLPos = GoeSceneManager.Instance.UICamera.WorldToViewportPoint(PosTL);
		Vector3 Centers= GoeSceneManager.Instance.UICamera.WorldToViewportPoint(CenterPos);
		
		// Only viewport x is tested, so any one point in 0..1 keeps the area shown. For example, a
		// center at 1.2 with a side point at 0.9 still counts as visible.
		if ((( TRPos.x >= 0f && TRPos.x <= 1f) ||
			  (TLPos.x >= 0f && TLPos.x <= 1f)  ||
			   (Centers.x >= 0 && Centers.x <= 1)))
		{
			if(!DrawState)
				SetStateObject(true);
		}
		else
		{
			if(DrawState)
				SetStateObject(false);
		}
	}
	
	public void SetStateObject(bool _state)
	{
		DrawState = _state;
		
		if(ObjectList != null)
		{
			for(int i=0; i<ObjectList.Length; i++)
			{
				// GetComponentsInChildren also returns this object's own transform. Skipping it
				// keeps this object, and so this Update, active, which lets the area be shown
				// again later.
				if(ObjectList[i].gameObject != gameObject)
					ObjectList[i].gameObject.SetActive(DrawState);
			}
			
		}
		
		//StageIcon
		if(EventStageIcon != null)
		{
			EventStageIcon.UpdateStageBuff(DrawState);
		}
		if(NormalAreaStageIcon != null && NormalAreaStageIcon.Length > 0)
		{
			for(int i=0; i<NormalAreaStageIcon.Length; i++)
				NormalAreaStageIcon[i].UpdateStageBuff(DrawState);
		}
		
		//Model
		if( Model != null)
		{
			Model.gameObject.SetActive(DrawState);
		}
		
		if (isEvent && EventStageIcon != null) {
			EventStageIcon.UpdateEventEffect(DrawState);
		}
		
		// A ship hidden while its tween is running has its remaining movement stopped. The ship
		// number comes from its name with the prefix removed: map_treasure_ship3 gives 3. A name
		// that doesn't parse, or that gives 0, skips the stop.
		if(EventStageIcon.CheckOnTreasureShip(AreaNO))
		{
			ArrayList ShipList = EventStageIcon.GetOnTreasureShip(AreaNO);
			for(int i = 0; i < ShipList.Count; ++i)
			{
				BriterenAvatar item = (BriterenAvatar)ShipList[i];
			
				TweenPosition tp = item.gameObject.GetComponent<TweenPosition>();
				if(tp != null && tp.enabled && !DrawState)
				{
					string objectName = item.gameObject.name;
					objectName = objectName.Replace("map_treasure_ship", string.Empty);
					int NomberStr = 0;
					int resultHundreds = 0;
					if(int.TryParse(objectName, out resultHundreds)) {
					    NomberStr = resultHundreds;
					}
					if(NomberStr > 0)	EventStageIcon.GetsManager().TreasureShipController.StopRemainingMoveShip(NomberStr);
				}
			
				item.gameObject.SetActive(DrawState);
			}
		}
		
		if(EventStageIcon.Timilimit != null)
		{
			EventStageIcon.Timilimit.SetActive(DrawState);
			GoeTimeLimit timelmit = EventStageIcon.Timilimit.GetComponent<GoeTimeLimit>();
			if(timelmit != null)
			{
				timelmit.ForceUpdateTimerCount();
			}
		}
		
		if(EventBuffIconBase != null)
		{
			// The buff icon object is activated before its effect starts, and the effect is
			// stopped before the object is deactivated.
			if(DrawState)
			{
				EventBuffIconBase.gameObject.SetActive(true);
				EventBuffIconBase.StartEventBuffIconEffectFunction();
			}
			else
			{
				EventBuffIconBase.StopEventBuffIconEffect();
				EventBuffIconBase.gameObject.SetActive(false);
			}
		}
		
		if (SpecialRaid != null) // RaidEvent
		{
			SpecialRaid.gameObject.SetActive(DrawState);
		}
		// Without a SpecialRaid, the raid icon root stays hidden whatever DrawState is.
		if (SpecialRaidIconRoot != null) // RaidEvent
		{
			if (SpecialRaid != null) 
			{
				SpecialRaidIconRoot.SetActive(DrawState);
			}
			else
			{
				SpecialRaidIconRoot.SetActive(false);
			}
		}
		
		
	}
	
	/// <summary>
	/// Hides the same objects as SetStateObject, except for treasure ships, the event buff icon and
	/// the raid objects. It also doesn't force a timer refresh.
	/// </summary>
	public void DisableObject()
	{
		DrawState = false;
		
		if(ObjectList != null)
		{
			for(int i=0; i<ObjectList.Length; i++)
			{
				if(ObjectList[i].gameObject != gameObject)
					ObjectList[i].gameObject.SetActive(DrawState);
			}
			
		}
		
		//StageIcon
		if(EventStageIcon != null)
		{
			EventStageIcon.UpdateStageBuff(DrawState);
		}
		if(NormalAreaStageIcon != null && NormalAreaStageIcon.Length > 0)
		{
			for(int i=0; i<NormalAreaStageIcon.Length; i++)
				NormalAreaStageIcon[i].UpdateStageBuff(DrawState);
		}
		
		//Model
		if( Model != null)
		{
			Model.gameObject.SetActive(DrawState);
		}
		
		if (isEvent && EventStageIcon != null) {
			EventStageIcon.UpdateEventEffect(DrawState);
		}
		
		if(EventStageIcon.Timilimit != null)
		{
			EventStageIcon.Timilimit.SetActive(DrawState);
		}
	}
	
	public void StopWaitTreasureShipMove()
	{
		// The string form of StopCoroutine only stops coroutines that were started on this
		// behaviour with that same name string.
		StopCoroutine("WaitTreasureShipMove");
	}
	
	public void SetChildObject()
	{
		Transform[] TransList = gameObject.GetComponentsInChildren<Transform>();
		if(TransList != null)
			ObjectList = TransList;
	}
	
	public void SetNormalAreaStageIcon()
	{
		GoeStageIcon[] TransList = gameObject.GetComponentsInChildren<GoeStageIcon>();
		if(TransList != null)
			NormalAreaStageIcon = TransList;
	}
}
