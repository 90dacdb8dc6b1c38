/*
 * Works as a radio button for one honor row, showing its on or off object and enabling the
 * matching collider. Init must run before taps, because it supplies the quest ID, list root,
 * receiver and picker. Tapping first broadcasts ReceivePush(false) to every checkbox under the
 * list root. It then turns itself on and sends its quest ID to the receiver, so only this row
 * stays checked.
 */
using UnityEngine;


public class GoeProfileHornorCheckBox : MonoBehaviour
{
	public GameObject gameObjectON;
	
	public GameObject gameObjectOFF;
	
	public BoxCollider boxObjectON;
	
	public BoxCollider boxObjectOFF;
	
	public GameObject listRootObject;
	
	public bool startCheck;
	
	public bool radioState;
	
	public GameObject eventReceiver;
	
	public string functionName = "OnActivate";
	
	private GoeProfileHornor ProfileHornor;

	private int QuestId
	{
		get;
		set;
	}


	private void Start()
	{
		// Applies the state Init gave, so Init has to run before this object's first frame.
		this.Set(this.startCheck);
	}


	public void Init(int questId, bool _startCheck, GameObject _listRootObject, GameObject _eventReceiver, string _functionName, GoeProfileHornor _ProfileHornor)
	{
		this.QuestId = questId;
		this.startCheck = _startCheck;
		this.listRootObject = _listRootObject;
		this.eventReceiver = _eventReceiver;
		this.functionName = _functionName;
		this.ProfileHornor = _ProfileHornor;
	}
	public void SceneTap()
	{
		this.ProfileHornor.SceneTap();
	}


	private void Set(bool flag)
	{
		if (flag)
		{
			this.EnableOn();
		}
		else
		{
			this.EnableOff();
		}
	}


	private void tapOn()
	{
		// A press held too long or moved too far counts as a drag and is ignored.
		if (!this.ProfileHornor.TapOKCheck())
		{
			return;
		}
		this.NotificationPush(false);
		this.EnableOn();
		this.SendEventReceiver();
	}


	private void tapOff()
	{
		// While radioState is set this leaves the box on.
		if (!this.radioState)
		{
			this.EnableOff();
		}
	}


	private void EnableOn()
	{
		this.gameObjectON.SetActiveRecursively(true);
		this.gameObjectOFF.SetActiveRecursively(false);
		this.boxObjectON.enabled = true;
		this.boxObjectOFF.enabled = false;
	}


	private void EnableOff()
	{
		this.gameObjectON.SetActiveRecursively(false);
		this.gameObjectOFF.SetActiveRecursively(true);
		this.boxObjectON.enabled = false;
		this.boxObjectOFF.enabled = true;
	}


	private void SendEventReceiver()
	{
		if (this.eventReceiver == null)
		{
			return;
		}
		// The quest ID goes out as the message argument, which the list row stores as the pending
		// title.
		this.eventReceiver.SendMessage(this.functionName, this.QuestId);
	}


	private void NotificationPush(bool flag)
	{
		if (this.listRootObject == null)
		{
			return;
		}
		// DontRequireReceiver lets objects without ReceivePush ignore the broadcast.
		this.listRootObject.BroadcastMessage("ReceivePush", flag, SendMessageOptions.DontRequireReceiver);
	}


	private void ReceivePush(bool flag)
	{
		this.Set(flag);
	}
}
