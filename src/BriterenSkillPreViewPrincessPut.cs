/*
 * Spawns a fixed preview princess avatar as a child of this object, using set preset, body and
 * equipment asset names. Its battle controller is made invincible with colliders off, set to Enter
 * mode and turned to face right. The coroutine then waits until loading completes, after which
 * GetBC returns the controller.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenSkillPreViewPrincessPut")]
public class BriterenSkillPreViewPrincessPut : MonoBehaviour
{
	string avatarBodyAssetName;
	string[] princessEquipAssetNames;
	string avatarPresetName = "PresetPrincess";
	string avatarName;
	BriterenAvatar ava;
	GoePrincessBattleController2 bc;
	
	public float shotAngle = 45.0f;
	public float shotPower = 10.0f;
	public float tapSkillTime = 1.0f;
	public float endWaitTime = 2.0f;
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.0f, 0.5f, 0.0f);
		Gizmos.DrawWireSphere(this.transform.position, 1.0f);
	}
	
	// Use this for initialization
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
	}

	public IEnumerator PutAvatar()
	{
		avatarName = "PreView_Princess";
		avatarPresetName = "PresetPrincess_PreView";
		
		ava = GoeAvatarManager.Instance.CreatePresetAvatar(avatarName, avatarPresetName, this.transform.position, this.transform.rotation, true);
		// On failure the coroutine ends, and bc keeps whatever it held before, which is null on a
		// first call.
		if (ava == null)
		{
			Debug.LogWarning("アバターがおかしい");
			yield break;
		}

		avatarBodyAssetName = "P_20000000";
		princessEquipAssetNames = new string[1];
		princessEquipAssetNames[0] = "P_20010000";
		
		
		bc = ava.GetBattleController() as GoePrincessBattleController2;
		bc.SetMuteki(true);
		bc.SetColliderEnable(false);
		NorvaLixManager.Instance.AddBattleObject(bc.myGameObject, NorvaLix.UnitType.Princess);
		bc.SetNowMode(NorvaLix.CharaMode.Enter);
		bc.SetDirMode(NorvaLix.DirMode.Right, true);
		ava.LoadAvatar(avatarBodyAssetName, princessEquipAssetNames);
		// Layer 29 is set before the load starts and is not changed again here.
		ava.SetRendererLayer(29);
		ava.myTransform.parent = this.transform;
		
		while (!bc.CheckLoading())
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	public GoePrincessBattleController2 GetBC()
	{
		return bc;
	}
}
