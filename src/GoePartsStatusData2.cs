/*
 * Two serializable data classes for breakable parts. GoePartsObjectData2 holds one part's battle
 * controller, set at runtime, and forwards death, display, mode, alpha and color calls to that
 * controller or its avatar. Each of those calls does nothing while no controller is set.
 * GoePartsStatusData2 holds a part group's HP and its partsObjects array and passes each call on
 * to every entry. InitHp remembers the first configured max HP and restores from it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GoePartsObjectData2
{
	public string		partsAssetName;				//!	ゴリ用アバタ.

	public Transform	partsAttachTransform = null;//!	ゴリ用アバタの親ボーン空.

	public bool			invisibleStart = false;		//!	スタート時は非表示.

	/// <summary>
	/// Private with no SerializeField, so Unity does not serialize it; it exists only after
	/// SetBattleController.
	/// </summary>
	NorvaLixController2 parentBattleController;	//!	親の戦闘コントローラ.

	public void GetAssetBundleNames(System.Collections.ArrayList abnames)
	{
		abnames.Add(partsAssetName);
	}

	public void SetBattleController(NorvaLixController2 bc)
	{
		parentBattleController = bc;
	}

	public NorvaLixController2	GetBattleController()
	{
		return parentBattleController;
	}

	public BriterenAvatar GetAvatar()
	{
		if (parentBattleController)
		{
			return parentBattleController.GetAvatar();
		}

		return null;
	}

	public void Dead( bool callDeadModeIfParentDead )
	{
		if (parentBattleController)
		{
			// true puts the parent into dead mode and runs its death skill; false only moves the
			// avatar's colliders to layer 25.
			if( callDeadModeIfParentDead ){

				parentBattleController.SetDeadMode();
				parentBattleController.GoDeadSkill();
			
			}else{

				//	自身のアバタのコライダを殺す
				BriterenAvatar ava = parentBattleController.GetAvatar();
				if (ava){ ava.SetColliderLayer( 25 ); }
			}
		}
	}


	public void SetDisplay( bool sw, bool linkcollider )
	{
		if (parentBattleController)
		{
			parentBattleController.SetDisplay( sw, linkcollider );
		}
	}

	public void SetNowMode(NorvaLix.CharaMode mode)
	{
		if (parentBattleController)
		{
			parentBattleController.SetNowMode(mode);
		}
	}

	public void SetAlphaAnimation(float alpha, float animeTime, bool no2)
	{
		if (parentBattleController)
		{
			BriterenAvatar ava = parentBattleController.GetAvatar();
			if (ava) { ava.SetAlphaAnimation(alpha, animeTime, no2); }
		}
	}

	public void SetColor(string name, Color col, float animeTime)
	{
		BriterenAvatar ava = GetAvatar();
		if (ava) { ava.SetColor(name, col, animeTime); }
	}

	
	public void SetColorPingPong(string name, Color cola, Color colb, float animeTime)
	{
		BriterenAvatar ava = GetAvatar();
		if (ava) { ava.SetColorPingPong(name, cola, colb, animeTime); }
	}
}

[System.Serializable]
public class GoePartsStatusData2
{
	public float			hpMaxPower;					//!	HP最大値.
	/// <summary>
	/// Filled on the first InitHp and used to reset hpMaxPower on later calls.
	/// </summary>
	private float			baseHpPower;				//!	初期値として入力されたHP最大値.
	public float			hpPower;					//!	HP現在値.

	public GoePartsObjectData2[]	partsObjects;		//!	ゴリ用アバタ.

	public string			destructDamageSkillName;	//!	部位破壊ダメージスキル.

	public bool				callDeadModeIfParentDead;	//!	親が死んだら、DeadModeにする（そうでなければ、コライダをオフにする）.

	public void GetAssetBundleNames(System.Collections.ArrayList abnames)
	{
		abnames.Add(destructDamageSkillName);

		if (partsObjects != null)
		{
			foreach (GoePartsObjectData2 data in partsObjects) { data.GetAssetBundleNames(abnames); }
		}
	}

	public void InitHp()
	{
		// The first call keeps the configured max, and later calls restore it even if hpMaxPower
		// changed in between. If the configured max is 0, the next call takes whatever hpMaxPower
		// is then.
		if (baseHpPower == 0.0f) { baseHpPower = hpMaxPower; }

		hpMaxPower = baseHpPower;
		hpPower    = hpMaxPower;
	}

	public bool IsDead()
	{
		// HP is truncated first, so 0.9 already counts as dead.
		return ((int)hpPower <= 0);
	}

	public void Dead(bool callDeadModeIfParentDead)
	{
		// Each part gets the same flag choice, dead mode or collider off.
		for (int i = 0; i < partsObjects.Length; ++i)
		{
			GoePartsObjectData2 data = partsObjects[i];
			data.Dead( callDeadModeIfParentDead );
		}
	}

	public void SetDisplay( bool sw, bool linkcollider )
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetDisplay( sw, linkcollider );
			}
		}
	}

	public void SetActive(bool sw)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				if (data != null)
				{
					NorvaLixController2 bc = data.GetBattleController();
					// Turns the part controller's whole GameObject tree on or off, not just its
					// display.
					if (bc) { bc.GetGameObject().SetActiveRecursively(sw); }
				}
			}
		}
	}

	public void ChangePartsVisible( bool sw, int partsIndex ){

		// Marks the part invisible when sw is false, and updates its display with the collider
		// linked.
		if (partsObjects != null && partsIndex < partsObjects.Length ) {

			GoePartsObjectData2 data = partsObjects[ partsIndex ];
			if (data != null)
			{
				NorvaLixController2 bc = data.GetBattleController();
				if( bc ){ 

					bc.isInvisible = !sw;
				}
				data.SetDisplay( sw, true );
			}
		}
	}

	public void SetNowMode(NorvaLix.CharaMode mode)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetNowMode(mode);
			}
		}
	}

	public void SetAlphaAnimation(float alpha, float animeTime, bool no2)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetAlphaAnimation(alpha, animeTime, no2);
			}
		}
	}

	public void SetColor(string name, Color col, float animeTime)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetColor(name, col, animeTime);
			}
		}
	}
	
	public void SetColorPingPong(string name, Color cola, Color colb, float animeTime)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetColorPingPong(name, cola, colb, animeTime);
			}
		}
	}

	/// <summary>
	/// Forwards to each part's SetColor, so the result is the same as SetColor with the same
	/// arguments.
	/// </summary>
	public void SetEdgeColor(string name, Color col, float animeTime)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetColor(name, col, animeTime);
			}
		}
	}
	
	/// <summary>
	/// Forwards to each part's SetColorPingPong, like SetColorPingPong.
	/// </summary>
	public void SetEdgeColorPingPong(string name, Color cola, Color colb, float animeTime)
	{
		if (partsObjects != null)
		{
			for (int i = 0; i < partsObjects.Length; ++i)
			{
				GoePartsObjectData2 data = partsObjects[i];
				data.SetColorPingPong(name, cola, colb, animeTime);
			}
		}
	}
}
