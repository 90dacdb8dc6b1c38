using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the items just received one after the other: icon, name, rank stars and a New mark. A tap
/// (or the show time) moves on to the next item. After the last one the mask fades (mask fade
/// receiver), the finish receiver is called by SendMessage and, if asked, the object destroys itself.
/// </summary>
public class GoeNewItemGet : MonoBehaviour
{
	/// <summary>
	/// Ranks that have their own effect.
	/// </summary>
	public enum RankInfo
	{
		Rank06 = 6,
		Rank07 = 7,
		Rank08 = 8,
	}

	public UISprite itemIconSprite;
	public UILabel itemNameLabel;
	public UISprite newSprite;
	public UISprite[] StarSprite;
	public GameObject MaskObject;

	/// <summary>
	/// Seconds an item stays when no tap comes.
	/// </summary>
	public float showTime = 3.0f;
	public float Rank6OverEfcPosZH = -6.8f;

	/// <summary>
	/// Supporter evolution (EvolutionType) or other evolution (OtherEvolutionTYpe) result.
	/// </summary>
	[HideInInspector]
	public bool EvolutionType = false;
	[HideInInspector]
	public bool OtherEvolutionTYpe = false;

	private GameObject eventReceiver;
	private string callWhenFinished;
	private GameObject maskFadeReceiver;
	private string callWhenMaskFade;

	private List<GoeItemGetInfo> itemList = new List<GoeItemGetInfo>();
	private bool autoDelete = false;
	private bool enableTap = false;
	private bool tapped = false;

	void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
	}

	public void SetFinishEventReceiver(GameObject go, string callMethodName)
	{
		eventReceiver = go;
		callWhenFinished = callMethodName;
	}

	public void SetMaskFadeEventReceiver(GameObject go, string callMethodName)
	{
		maskFadeReceiver = go;
		callWhenMaskFade = callMethodName;
	}

	/// <summary>
	/// 演出開始
	/// </summary>
	/// <param name="list">items to show, in order</param>
	/// <param name="_autoDelete">the object destroys itself at the end</param>
	/// <param name="useMask">the screen is masked while the items show</param>
	/// <param name="_enableTap">a tap moves on to the next item</param>
	public bool Init(List<GoeItemGetInfo> list, bool _autoDelete, bool useMask, bool _enableTap)
	{
		if (list == null || list.Count == 0)
		{
			FinishPerform();
			return false;
		}

		itemList = new List<GoeItemGetInfo>(list);
		autoDelete = _autoDelete;
		enableTap = _enableTap;
		if (MaskObject != null) MaskObject.SetActive(useMask);

		StopCoroutine("startEvent");
		StartCoroutine("startEvent");
		return true;
	}

	/// <summary>
	/// Items drawn from a gacha machine (of any kind).
	/// </summary>
	public bool Init(List<GoeItemGetInfo> list, bool _autoDelete, bool useMask, GoeSlotScene.SlotType _slotType, bool _enableTap)
	{
		return Init(list, _autoDelete, useMask, _enableTap);
	}

	/// <summary>
	/// One item, shown as new.
	/// </summary>
	public bool Init(int itemId, bool _autoDelete, bool useMask, bool _enableTap)
	{
		List<GoeItemGetInfo> list = new List<GoeItemGetInfo>();
		list.Add(new GoeItemGetInfo(itemId, true));
		return Init(list, _autoDelete, useMask, _enableTap);
	}

	private IEnumerator startEvent()
	{
		for (int i = 0; i < itemList.Count; i++)
		{
			DrawItem(itemList[i]);

			tapped = false;
			float time = 0.0f;
			while (!tapped && time < showTime)
			{
				time += Time.deltaTime;
				yield return null;
			}
		}

		if (MaskObject != null) MaskObject.SetActive(false);
		if (maskFadeReceiver != null && !string.IsNullOrEmpty(callWhenMaskFade))
		{
			maskFadeReceiver.SendMessage(callWhenMaskFade, SendMessageOptions.DontRequireReceiver);
		}

		FinishPerform();
	}

	private void DrawItem(GoeItemGetInfo info)
	{
		GoeTableData tbl = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int rank = tbl.GetIntFromId(info.itemId, "rank");

		if (itemIconSprite != null)
		{
			GoeIconManager2.Instance.ApplyIcon(itemIconSprite, tbl.GetIntFromId(info.itemId, "icon"));
			itemIconSprite.enabled = true;
		}
		if (itemNameLabel != null)
		{
			itemNameLabel.text = GoeDataTableManager.Instance.GetText(tbl.GetIntFromId(info.itemId, "text"));
		}
		if (newSprite != null) newSprite.enabled = info.newFlag;
		if (StarSprite != null)
		{
			for (int i = 0; i < StarSprite.Length; i++)
			{
				StarSprite[i].enabled = i < rank;
			}
		}

		// Rank 6 and up come nearer to the screen.
		if (rank >= (int)RankInfo.Rank06 && itemIconSprite != null)
		{
			Vector3 pos = itemIconSprite.transform.localPosition;
			pos.z = Rank6OverEfcPosZH;
			itemIconSprite.transform.localPosition = pos;
		}
	}

	private void FinishPerform()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
		if (autoDelete)
		{
			Destroy(gameObject);
		}
	}

	private void inputTouchDownEvent(Vector2 pos)
	{
		if (enableTap) tapped = true;
	}
}
