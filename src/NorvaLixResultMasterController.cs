using UnityEngine;
using System.Collections;

/// <summary>
/// マスターのカットイン: an equipment has been mastered; shows its icon and the attack and HP
/// bonus rates it now gives for showTime seconds, then tells its caller.
/// </summary>
public class NorvaLixResultMasterController : MonoBehaviour
{
	public GameObject cutInObject;
	public UISprite itemIcon;
	public UILabel atkLabel;
	public UILabel hpLabel;
	public float showTime = 1.5f;

	private bool isAnimation = false;

	public void startCutIn(QuataTec.ResultType type, int atkUpRate, ClosedCutInDelegate message, int hitUpRate)
	{
		startCutInForItemGrant(type, atkUpRate, message, hitUpRate, NorvaLixResultManager.Instance.getItemId(type));
	}

	public void startCutInForItemGrant(QuataTec.ResultType type, int atkUpRate, ClosedCutInDelegate message, int hitUpRate, int itemId)
	{
		isAnimation = true;
		if (itemIcon && GoeIconManager2.Instance) GoeIconManager2.Instance.ApplyIcon(itemIcon, itemId);
		if (atkLabel) atkLabel.text = atkUpRate + "%";
		if (hpLabel) hpLabel.text = hitUpRate + "%";
		StartCoroutine(cutIn(message));
	}

	private IEnumerator cutIn(ClosedCutInDelegate message)
	{
		if (cutInObject) cutInObject.SetActive(true);
		yield return new WaitForSeconds(showTime);
		if (cutInObject) cutInObject.SetActive(false);
		isAnimation = false;
		if (message != null) message();
	}

	public bool IsAnimation()
	{
		return isAnimation;
	}
}
