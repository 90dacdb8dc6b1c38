/*
 * Relays this object's trigger enter and stay events to an assigned BriterenSkillHitElement2, and
 * passes on nothing while none is assigned; it also reapplies its local position every frame.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHitNotify")]
public class GoeSkillHitNotify : MonoBehaviour
{
	public BriterenSkillHitElement2 sendSkillHitElement;

	private Transform myTransform;

	void Awake()
	{
		myTransform = transform;
	}

	void Update()
	{
		//親情報取得のタイミングがDXやRXによって異なるので、毎回動かす
		myTransform.localPosition = myTransform.localPosition;
	}

	void OnTriggerEnter(Collider col)
	{
		if (sendSkillHitElement != null)
		{
			sendSkillHitElement.OnTriggerEnter(col);
		}
	}

	void OnTriggerStay(Collider col)
	{
		if (sendSkillHitElement != null)
		{
			sendSkillHitElement.OnTriggerStay(col);
		}
	}
}
