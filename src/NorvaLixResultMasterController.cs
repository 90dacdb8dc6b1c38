using UnityEngine;
using System.Collections;

/// <summary>
/// The battle result's mastery cut-in: the mastered equipment (kind, or the item granted) with its
/// attack and hit bonuses, for a while, then it tells the caller.
/// </summary>
public class NorvaLixResultMasterController : MonoBehaviour
{
	public UISprite ItemIcon;
	public UILabel AtkUpLabel;
	public UILabel HitUpLabel;
	public UITweener Tween;
	public float ShowTime = 1.5f;

	private bool isAnimation = false;

	public void startCutIn(QuataTec.ResultType type, int atkUpRate, ClosedCutInDelegate closed, int hitUpRate)
	{
		int itemId = 0;
		switch (type)
		{
		case QuataTec.ResultType.weapon:		itemId = GoeUserStatusManager.Instance.GetWeaponItemId();			break;
		case QuataTec.ResultType.acce:			itemId = GoeUserStatusManager.Instance.GetAcceItemId();				break;
		case QuataTec.ResultType.prince:		itemId = GoeUserStatusManager.Instance.GetPrincessItemId();			break;
		case QuataTec.ResultType.princeAcce:	itemId = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);	break;
		}
		startCutInForItemGrant(type, atkUpRate, closed, hitUpRate, itemId);
	}

	public void startCutInForItemGrant(QuataTec.ResultType type, int atkUpRate, ClosedCutInDelegate closed, int hitUpRate, int itemId)
	{
		if (ItemIcon != null) GoeIconManager2.Instance.ApplyIcon(ItemIcon, GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "icon"));
		if (AtkUpLabel != null) AtkUpLabel.text = atkUpRate.ToString();
		if (HitUpLabel != null) HitUpLabel.text = hitUpRate.ToString();
		StartCoroutine(CutIn(closed));
	}

	private IEnumerator CutIn(ClosedCutInDelegate closed)
	{
		isAnimation = true;
		if (Tween != null)
		{
			Tween.Reset();
			Tween.Play(true);
		}
		yield return new WaitForSeconds(ShowTime);
		if (Tween != null) Tween.Play(false);
		isAnimation = false;
		if (closed != null) closed();
	}

	public bool IsAnimation()
	{
		return isAnimation;
	}
}
