/*
 * Moves this object toward a fixed point on the XY plane by turning it gradually and pushing it
 * along its own forward axis, with turn and move speeds that grow every frame. GoMove sets the
 * goal, first aims the object away from the target with a random tilt, schedules destruction five
 * seconds later and may start a skill asset. Update then curves it back in until it is within 0.05
 * units. After that, destroyEvent ends the skill, sends the notification stored by
 * SetNotifyFunction and destroys the object one second later.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BriterenHomingSkill : MonoBehaviour
{
	// 設定項目
	public string[] moveSkillAssetPath;		// スキルパス
	public Boolean	isAutoStart;			// スキル自動始動
	
	public Transform myTransform;
	public BriterenSkillManager2 mySkillManager;

	Boolean isMove = false;
	public Transform targetTransform;
	Vector3 targetPosition;

	Vector3 moveDir;
	Vector3 targetDir;
	public float moveSpeed = 1.0f;
	public float rotSpeed = 1.0f;

	public float rotSpeedAdd = 3.0f;
	public float moveSpeedAdd = 3.0f;

	Quaternion startQuat;
	Quaternion endQuat;

	GameObject notifyObject = null;
	String notifyFunction = null;
	Int32 notifyData = 0;

	void Start()
	{
		if (isAutoStart)
		{
			GoMove(targetTransform, 0);
		}
	}

	void Update()
	{
		if (isMove)
		{
			Vector3 dir = targetPosition - myTransform.position;
			dir.z = 0.0f;
			float length = dir.magnitude;
			if (length <= 0.05f)
			{
				isMove = false;

				StartCoroutine(destroyEvent());
				return;
			}
			dir.Normalize();
			// Forward is aimed along dir with world +Z as up. Slerp turns only part of the way
			// each frame: with rotSpeed 1 at 60 fps it covers about 1.7% of the remaining angle.
			Quaternion targetRot = Quaternion.LookRotation(dir, Vector3.forward);
			float pp = Mathf.Clamp01(Time.deltaTime * rotSpeed);
			targetRot = Quaternion.Slerp(myTransform.rotation, targetRot, pp);
			myTransform.rotation = targetRot;

			// The step goes along the current facing, not along dir, so the object curves in.
			// Capping the step at the remaining length keeps a fast object from taking a step
			// larger than the gap.
			float dd = Mathf.Min(length, Time.deltaTime * moveSpeed);
			myTransform.position = myTransform.position + (myTransform.forward * dd);

			// The speeds grow linearly with time; with the defaults, rotSpeed is 1 + 3 × 2 = 7
			// after two seconds.
			rotSpeed += rotSpeedAdd * Time.deltaTime;
			moveSpeed += moveSpeedAdd * Time.deltaTime;
		}
	}
	
	public void SetNotifyFunction(GameObject obj, String func, Int32 data)
	{
		notifyObject = obj;
		notifyFunction = func;
		notifyData = data;
	}

	public void GoMove(Transform target, Int32 effectType)
	{
		Destroy(base.gameObject, 5.0f);  // 他のアセットに命令を出したりしてくるので注意
		
		// A null target still leaves the five-second destruction scheduled, but the object never
		// starts moving.
		if (target == null)
		{
			return;
		}

		GoMove(target.position, effectType);
	}

	public void GoMove(Vector3 tarpos, Int32 effectType)
	{
		Destroy(base.gameObject, 5.0f);  // 他のアセットに命令を出したりしてくるので注意
		
		isMove = true;
		targetPosition = tarpos;

		// This vector points from the target back to the object, so the launch heading is away
		// from the target.
		moveDir = myTransform.position - targetPosition;
		moveDir.z = 0.0f;
		moveDir.Normalize();

		Quaternion randQuat = Quaternion.AngleAxis(UnityEngine.Random.Range(-60.0f, 60.0f), Vector3.forward);
		moveDir = randQuat * moveDir;

		Quaternion targetQuat = Quaternion.LookRotation(moveDir, Vector3.forward);
		myTransform.rotation = targetQuat;

                // effectType indexes moveSkillAssetPath, so it must be within the array's length.
                if ( mySkillManager && !String.IsNullOrEmpty(moveSkillAssetPath[effectType]))
                {
                	mySkillManager.ExecMainAssetSkill(moveSkillAssetPath[effectType]);
		}
	}
	
	public bool IsEnd()
	{
		return (!isMove);
	}

	IEnumerator destroyEvent()
	{
		yield return new WaitForSeconds(0.01f);
		
		if (mySkillManager)
		{
			mySkillManager.EndSkill();
		}

		if ( notifyObject && !String.IsNullOrEmpty(notifyFunction))
		{
			notifyObject.SendMessage(notifyFunction, notifyData);
		}

		Destroy(base.gameObject, 1.0f);
	}
}
