/*
 * Extends the battle manager with battle-time helpers. It sets up princess skill avatars and
 * voices as a chain of awaited coroutines, gates the pause menu against other open windows and a
 * hide counter, rotates the GUIs, and orders summon attacks and the next attacker. It also toggles
 * replacement shaders and camera particles. The landing searches step a downward raycast along z,
 * or along a given vector, in one-unit steps and accept the first hit that is flat enough, on
 * screen and not overlapping anything; they retry once from 15 units higher before falling back.
 * Shared fields such as the pause-hide counter, isReplacementShader and isAllowPlayCameraParticle
 * are written by some of these methods and read by others.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マネージャー系
/// </summary>
public partial class NorvaLixManager : MonoBehaviour
{
	//primcess変身時 お姫様動的セットアップ
	private IEnumerator loadPrincessOrderDatas()
	{
		// If any manager, the battle character or the princess unit is missing, the coroutine ends
		// at once without loading anything.
		if (GoeUserStatusManager.Instance != null && GoeDynamicStatusManager.Instance != null &&
			GoeDynamicStatusManager.Instance.BattleData != null &&
			GoePrincessVoiceManager.Instance != null &&
			bchara != null &&
			princessUnit != null)
		{
			// Names of avatars being created are gathered so one waitCharacter call can block
			// until all of them have loaded; the same list is cleared and reused for the
			// order-unit avatars.
			List<string> waitPrincessAvatarNames = new List<string>();

			// Player and friend princess avatars are built from their item IDs, and only non-null
			// results are added to the wait list.
			princessSkillUnit = CreateSkillPrincessAvatar(true, GoeUserStatusManager.Instance.GetPrincessItemId(), "PSPlayerPrincess");
			if (princessSkillUnit != null)
			{
				waitPrincessAvatarNames.Add("PSPlayerPrincess");
			}
			princessSkillFriendUnit = CreateSkillPrincessAvatar(false, GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId(), "PSFriendPrincess");
			if (princessSkillFriendUnit != null)
			{
				waitPrincessAvatarNames.Add("PSFriendPrincess");
			}
			if (waitPrincessAvatarNames.Count > 0)
			{
				// The wait runs only when at least one avatar was created.
				yield return StartCoroutine(bchara.waitCharacter(waitPrincessAvatarNames));
			}

			// Skill data from each loaded avatar is handed to princessUnit, with null where an
			// avatar is missing; the order-unit step below reads it back, so this call must follow
			// the wait.
			princessUnit.SyncPrincessDressSkillData(
				princessSkillUnit != null ? princessSkillUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Player) : null,
				princessSkillFriendUnit != null ? princessSkillFriendUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Friend) : null);

			// Clearing the list means the second wait covers only the order-unit avatars.
			waitPrincessAvatarNames.Clear();

			GoePrincessDressSkillData playerPrincessDressSkillData = princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Player);
			// An order-unit avatar is created only when the dress skill has a type other than
			// None; the create coroutine is awaited here, and the avatars are waited on again
			// below.
			if (playerPrincessDressSkillData != null && playerPrincessDressSkillData.SkillType != GoePrincessDressSkillData.DressSkillType.None)
			{
				waitPrincessAvatarNames.Add(GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName);
				yield return StartCoroutine(
					bchara.CreatePrincessOrderUnitAvatar(playerPrincessDressSkillData.SkillType, GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName, playerPrincessDressSkillData));
			}

			GoePrincessDressSkillData friendPrincessDressSkillData = princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Friend);
			if (friendPrincessDressSkillData != null && friendPrincessDressSkillData.SkillType != GoePrincessDressSkillData.DressSkillType.None)
			{
				waitPrincessAvatarNames.Add(GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName);
				yield return StartCoroutine(
					bchara.CreatePrincessOrderUnitAvatar(friendPrincessDressSkillData.SkillType, GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName, friendPrincessDressSkillData));
			}

			if (waitPrincessAvatarNames.Count > 0)
			{
				yield return StartCoroutine(bchara.waitCharacter(waitPrincessAvatarNames));
			}
			// Voices load last, player first and then friend, each awaited in turn.
			yield return StartCoroutine(GoePrincessVoiceManager.Instance.LoadAllPrincessVoice(GoeUserStatusManager.Instance.GetPrincessItemId()));
			yield return StartCoroutine(GoePrincessVoiceManager.Instance.LoadFriendPrincessVoice(GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId()));
		}
	}

	//マスク画像表示/非表示
	private void dispMask(bool sw = true)
	{
		if (battleMenuMaskGUI)
		{
			battleMenuMaskGUI.ShowWindow(sw);
		}
	}

	private void dispPauseMenu(bool sw)
	{
		// A request to show is turned into hide when any listed battle window is open, the hide
		// counter is above zero, a tutorial is running, or the princess skill window flag is set;
		// a request to hide is never overridden.
		if (sw)
		{
			if (battleOverGUI && battleOverGUI.IsOpen())
			{
				sw = false;
			}
			if (battleContinueGUI && battleContinueGUI.IsOpen())
			{
				sw = false;
			}
			if (battleMenuGUI_H && battleMenuGUI_H.IsOpen())
			{
				sw = false;
			}
			if (battleMenuGUI_V && battleMenuGUI_V.IsOpen())
			{
				sw = false;
			}
			if (battleMenuMissionGUI && battleMenuMissionGUI.IsOpen())
			{
				sw = false;
			}
			if (battleClearGUI && battleClearGUI.IsOpen())
			{
				sw = false;
			}
			if (battleExBossGUI && battleExBossGUI.IsOpen())
			{
				sw = false;
			}
			if (battleExShipBonusGUI && battleExShipBonusGUI.IsOpen())
			{
				sw = false;
			}
			if (pauseButtonInvisibleCount > 0)
			{
				sw = false;
			}
			if (CheckTutorial())
			{
				sw = false;
			}
			if (princessSkillWindowFlag)
			{
				sw = false;
			}
		}
		if (battlePauseGUI)
		{
			// A show request made while pauseMenuOpenFlag is set does not call ShowWindow, so the
			// pause window keeps its current state; a hide request always goes through.
			if (sw == false || pauseMenuOpenFlag == false)
			{
				battlePauseGUI.ShowWindow(sw);
			}
		}
	}

	public void AddPauseButtonInvisibleCount()
	{
		// Adds and Dels are meant to pair: two Adds and one Del leave the count at 1, so
		// dispPauseMenu(true) still hides the pause menu.
		pauseButtonInvisibleCount++;
	}

	public void DelPauseButtonInvisibleCount()
	{
		// There is no lower clamp, so a Del without a matching Add takes the count below zero, and
		// a later Add then only brings it back to zero.
		pauseButtonInvisibleCount--;
	}


	/// <summary>
	/// Resets the count to zero whatever Adds are still outstanding.
	/// </summary>
	public void ClearPauseButtonInvisibleCount()
	{
		pauseButtonInvisibleCount = 0;
	}


	//GUI回転状態のセット
	private void setGUIRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// Any aspect other than VERTICAL maps to horizontal; each GUI that exists gets the same
		// rotation, and missing ones are skipped.
		NorvaLixGUIBase.ScreenRotation rot = NorvaLixGUIBase.ScreenRotation.H;
		if (screenAspect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			rot = NorvaLixGUIBase.ScreenRotation.V;
		}
		else
		{
			rot = NorvaLixGUIBase.ScreenRotation.H;
		}
		if (battleMenuGUI_H)
		{
			battleMenuGUI_H.ChangeScreenRotation(rot);
		}
		if (battleMenuGUI_V)
		{
			battleMenuGUI_V.ChangeScreenRotation(rot);
		}
		if (battleMenuMissionGUI)
		{
			battleMenuMissionGUI.ChangeScreenRotation(rot);
		}
		if (battleClearGUI)
		{
			battleClearGUI.ChangeScreenRotation(rot);
		}
		if (battleStageGUI)
		{
			battleStageGUI.ChangeScreenRotation(rot);
		}
		if (battleMenuMaskGUI)
		{
			battleMenuMaskGUI.ChangeScreenRotation(rot);
		}
		if (battleMvpBounusGUI_H)
		{
			battleMvpBounusGUI_H.ChangeScreenRotation(rot);
		}
		if (battleMvpBounusGUI_V)
		{
			battleMvpBounusGUI_V.ChangeScreenRotation(rot);
		}
		if (battleSystemGUI)
		{
			battleSystemGUI.ChangeScreenRotation(rot);
		}
		if (battleContinueGUI)
		{
			battleContinueGUI.ChangeScreenRotation(rot);
		}
	}

	//コイン取得した時の処理
	private void getStageCoin(NorvaLix.StageCoin coinType)
	{
		// The value depends on the current wave and the coin type; zero or negative values add
		// nothing to the stage GUI.
		long coinValue = GoeDynamicStatusManager.Instance.BattleData.GetStageCoin(nowWaveIndex, coinType);
		if (coinValue > 0 && battleStageGUI)
		{
			battleStageGUI.AddCoin(coinValue);
		}
	}

	/// <summary>
	/// Returns summons that match the attack order and parent unit type, and also battleTurn when
	/// it is zero or more; a negative battleTurn turns off the turn filter.
	/// </summary>
	private List<BriterenSummonBattleController2> createSummonAttackList(int order, NorvaLix.UnitType ptype, int battleTurn = -1)
	{
		List<BriterenSummonBattleController2> list = new List<BriterenSummonBattleController2>();
		foreach (NorvaLixController2 bc in summonUnits)
		{
			if (bc == null)
			{
				continue;
			}
			if (bc.GetAttackOrder() != order)
			{
				continue;
			}
			if (battleTurn >= 0 && bc.GetBattleTurn() != battleTurn)
			{
				continue;
			}
			BriterenSummonBattleController2 sbc = bc as BriterenSummonBattleController2;
			if (sbc == null)
			{
				continue;
			}
			if (sbc.GetParentUnitType() != ptype)
			{
				continue;
			}
			// Insertion keeps the list in descending sub attack order. A summon goes before the
			// first entry with a smaller sub order, so equal values keep their arrival order. For
			// example, sub orders 2, 0, 1 arriving in that order give [2, 1, 0].
			int subOrder = sbc.GetSubAttackOrder();
			bool insert = false;
			for (int i = 0; i < list.Count; i++)
			{
				BriterenSummonBattleController2 sbc2 = list[i];
				if (subOrder > sbc2.GetSubAttackOrder())
				{
					list.Insert(i, sbc);
					insert = true;
					break;
				}
			}
			if (insert == false)
			{
				list.Add(sbc);
			}
		}
		return list;
	}


	public int GetNextSummonSubAttackOrder(int order)
	{
		// Starting from -1 makes the result 0 when no summon has this order; otherwise it is one
		// more than the highest sub order, e.g. existing 0 and 2 give 3.
		int subOrder = -1;
		foreach (BriterenSummonBattleController2 bc in summonUnits)
		{
			if (bc && bc.GetAttackOrder() == order)
			{
				subOrder = Mathf.Max(subOrder, bc.GetSubAttackOrder());
			}
		}
		subOrder++;
		return subOrder;
	}


	public bool CheckJobInParty(int jobid)
	{
		foreach (NorvaLixController2 bc in playerUnits)
		{
			if (bc)
			{
				if (bc.GetJob() == jobid)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first live player unit with the job, or null; destroyed units fail the Unity
	/// bool check and are skipped.
	/// </summary>
	public NorvaLixController2 GetBattleControllerJobInParty(int jobid)
	{
		foreach (NorvaLixController2 bc in playerUnits)
		{
			if (bc)
			{
				if (bc.GetJob() == jobid)
				{
					return bc;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// プレイヤーキャラクターのスキル終了を待機する  15秒で強制終了
	/// </summary>
	public IEnumerator WaitForPlayersSkillFinish()
	{
		// The 15 second limit is shared by all players rather than given to each: once it passes,
		// the remaining players are not waited on, but every non-null player still has
		// waitForSkillFinish cleared.
		float limit = Time.time + 15f;
		// The foreach runs over a copy, so units added to or removed from playerUnits during the
		// waits do not disturb it.
		ArrayList plist = new ArrayList(playerUnits);
		foreach (BriterenPlayerBattleController2 pbc in plist)
		{
			while (pbc != null && pbc.waitForSkillFinish && Time.time < limit)
			{
				yield return new WaitForEndOfFrame();
			}
			if (pbc != null)
			{
				pbc.waitForSkillFinish = false;
			}
		}
		// Yielding 0 adds one more frame before the coroutine ends.
		yield return 0;
	}

	/// <summary>
	/// プレイヤーキャラクターのスキル終了を待機する 15秒で強制終了
	/// </summary>
	public IEnumerator WaitForMySkillFinish(NorvaLixController2 bc)
	{
		// Unlike the party version, this leaves the unit's wait flag unchanged when the timeout
		// ends the loop.
		float endTime = Time.time + 15f;
		while (bc.IsWaitForSkillFinish() && Time.time < endTime)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return 0;
	}

	public int GetTiaraTicketBetNum()
	{
		return useTiaraTicketBetNum;
	}

	public bool CheckShotNavigation()
	{
		// Navigation is on with a navigating ticket, the debug flag or any continue; otherwise
		// only on area 1, stage level 1.
		if (useNavigatingTicket > 0)
		{
			return true;
		}

		if (debugNoTutorialCheck)
		{
			return true;
		}

		if (totalContinueCount > 0)
		{
			return true;
		}

		return nowAreaNo == 1 && nowStageLv == 1;
	}

	//ドロップ品のみキャラクターの削除
	private void clearVictoryGuestUnits()
	{
		// Each surviving game object is destroyed, then the list is cleared, null entries
		// included.
		for (int i = 0; i < victoryGuestUnits.Count; i++)
		{
			NorvaLixController2 bc = victoryGuestUnits[i];
			if (bc)
			{
				Object.Destroy(bc.gameObject);
			}
		}
		victoryGuestUnits.Clear();
	}

	public void SwitchElsaMariaShader()
	{
		if (battleCameraScr == null)
		{
			return;
		}
		// Only area 183 is affected. Wave index 3 turns the special shader on, and wave index 4
		// turns it off only while isReplacementShader is still set, so a reset in between prevents
		// a second disable; other waves change nothing.
		if (nowAreaNo != 183)
		{
			return;
		}
		if (nowWaveIndex == 3)
		{
			battleCameraScr.EnableElsaMariaShader(true);
			isReplacementShader = true;
		}
		else if (nowWaveIndex == 4 && isReplacementShader == true)
		{
			battleCameraScr.EnableElsaMariaShader(false);
			isReplacementShader = false;
		}
	}

	public void EnableOverlayShader(bool _flag, bool _instant)
	{
		if (battleCameraScr == null)
		{
			return;
		}
		// During that area's wave 3 the overlay request is dropped, so it cannot replace that
		// wave's shader, and isReplacementShader keeps its value.
		if (nowAreaNo == 183 && nowWaveIndex == 3)
		{
			// エルザの専用シェーダなので、処理をスキップ
			return;
		}

		battleCameraScr.EnableOverlayShader(_flag, _instant);
		isReplacementShader = _flag;
	}

	public void ResetReplacementShader()
	{
		if (battleCameraScr == null)
		{
			return;
		}
		// The reset runs only while a replacement shader is recorded as active, and it then clears
		// the flag.
		if (isReplacementShader == false)
		{
			return;
		}
		battleCameraScr.ResetReplacementShader();
		isReplacementShader = false;
	}

	public void PlayCameraParticle(bool sw)
	{
		// Enabling is skipped while particles are disallowed; disabling always resets. Normal and
		// Technical ranks each use their own particle ID, and any other rank uses the ultimate ID.
		if (sw)
		{
			if (!IsAllowPlayCameraParticle())
			{
				return;
			}
			if (GetBattleRankType() == NorvaLix.BattleRankType.Normal)
			{
				nowWaveScr.SetCameraParticle(nowStageScr.playCameraParticleID);
			}
			else if (GetBattleRankType() == NorvaLix.BattleRankType.Technical)
			{
				nowWaveScr.SetCameraParticle(nowStageScr.technicalCameraParticleID);
			}
			else
			{
				nowWaveScr.SetCameraParticle(nowStageScr.ultimateCameraParticleID);
			}
		}
		else
		{
			nowWaveScr.ResetCameraParticle();
		}
	}

	public bool IsAllowPlayCameraParticle()
	{
		return isAllowPlayCameraParticle;
	}

	public void AllowPlayCameraParticle()
	{
		isAllowPlayCameraParticle = true;
		// Stopping the coroutine by name cancels a pending timed re-enable started by
		// DisallowPlayCameraParticle.
		StopCoroutine("WaitAndAllowCameraParticle");
	}

	public void DisallowPlayCameraParticle(float stopTime = 10)
	{
		isAllowPlayCameraParticle = false;
		// The coroutine is started by name so AllowPlayCameraParticle can stop it. Repeated calls
		// start separate timers, and the first to finish re-enables particles: Disallow(10)
		// followed by Disallow(3) allows them again after about 3 seconds.
		StartCoroutine("WaitAndAllowCameraParticle", stopTime);
	}

	private IEnumerator WaitAndAllowCameraParticle(float t)
	{
		yield return new WaitForSeconds(t);
		isAllowPlayCameraParticle = true;
	}

	/// <summary>
	/// Returns true for a unit registered in m_NoticesAutoNPC. While any entry exists, gimmicks are
	/// also always invalidated, and bullets are invalidated when their parent is registered.
	/// </summary>
	public bool IsInvalidatedDamageByAutoNPC(NorvaLixController2 battleController)
	{
		if (battleController == null)
		{
			return false;
		}

		// NPCKillerがあれば面倒な判定はスルー
		if (m_NoticesAutoNPC.Count > 0)
		{
			if (battleController.myUnitType == NorvaLix.UnitType.Gimmick)
			{
				return true;
			}

			if (battleController.myUnitType == NorvaLix.UnitType.Bullet)
			{
				NorvaLixController2 parentController = battleController.GetParentBattleController();
				if (parentController != null && m_NoticesAutoNPC.ContainsKey(parentController))
				{
					return true;
				}
			}
		}

		if (m_NoticesAutoNPC.ContainsKey(battleController) == true)
		{
			return true;
		}

		return false;
	}

	public bool Revive(NorvaLixController2 bc)
	{
		// Revival is delegated to the unit's revive controller; without one the result is false.
		GoeReviveController revive = bc.GetReviveController();
		if (revive != null)
		{
			return revive.Revive(bc);
		}
		return false;
	}

	public Collider IsHitEnemys(int instanceId, Vector3 position, float radius)
	{
		// The search skips enemies that are inactive or out of battle, have no colliders, or have
		// the given instance ID. It returns the first enabled collider whose z range overlaps the
		// probe range; x and y are not compared.
		for (int iEnemy = 0; iEnemy < enemyUnits.Count; ++iEnemy)
		{
			GoeEnemyBattleController2 enemy = enemyUnits[iEnemy] as GoeEnemyBattleController2;
			if (enemy == null)
			{
				continue;
			}

			if (!enemy.IsActive() || !enemy.IsBattle() || enemy.myAvatar == null || enemy.myAvatar.myColliders == null || enemy.myAvatar.myColliders.Length <= 0)
			{
				continue;
			}

			if (enemy.GetInstanceID() == instanceId){continue;}

			for (int iCol = 0; iCol < enemy.myAvatar.myColliders.Length; ++iCol)
			{
				if (enemy.myAvatar.myColliders[iCol] == null || !enemy.myAvatar.myColliders[iCol].enabled)
				{
					continue;
				}

				float min = position.z - radius;
				float max = position.z + radius;

				// The four empty branches are the overlap cases: the collider straddles min,
				// straddles max, covers the whole range, or lies inside it. With z 5 and radius 1
				// the range is [4, 6]; bounds from 5.5 to 8 straddle 6 and hit, while bounds from
				// 7 to 9 match no case and are skipped.
				if (enemy.myAvatar.myColliders[iCol].bounds.min.z < min &&
					enemy.myAvatar.myColliders[iCol].bounds.max.z > min)
				{ }
				else if (enemy.myAvatar.myColliders[iCol].bounds.min.z < max &&
					enemy.myAvatar.myColliders[iCol].bounds.max.z > max)
				{ }
				else if (enemy.myAvatar.myColliders[iCol].bounds.min.z <= min &&
					enemy.myAvatar.myColliders[iCol].bounds.max.z >= max)
				{ }
				else if (enemy.myAvatar.myColliders[iCol].bounds.min.z >= min &&
					enemy.myAvatar.myColliders[iCol].bounds.max.z <= max)
				{ }
				else
				{
					continue;
				}
				return enemy.myAvatar.myColliders[iCol];
			}
		}
		return null;
	}

	/// <summary>
	/// スキルの緯度を算出 2012.8.29
	/// </summary>
	/// <returns>値が取れた場合true</returns>
	public bool CalcLandingPosition(BriterenSkillManager2 charaSkillManager, float colliderHeight, Vector3 startPosBase, float firstZLengthBase, float secondZLengthBase, bool hitOther, float heightBase, out Vector3 langingPos, bool retry = true, bool clamp = false, float hitLimitNormalYcos = 0.866f, bool checkScreenArea = true)
	{
		// The out value is set first so it is defined even when the manager is null.
		langingPos = Vector3.zero;
		if (charaSkillManager == null)
		{
			return false;
		}
			
		return CalcLandingPosition(charaSkillManager.GetSkillScale(), charaSkillManager.GetModelScale(), charaSkillManager.GetTransform(), colliderHeight, startPosBase, firstZLengthBase, secondZLengthBase,hitOther, heightBase, out langingPos, retry, clamp, hitLimitNormalYcos, checkScreenArea);
	}

	//引数でコントローラー互換の関数を追加
	public bool CalcLandingPosition(float skillScale, float modelScale, Transform charaTransform, float colliderHeight, Vector3 startPosBase, float firstZLengthBase, float secondZLengthBase, bool hitOther, float heightBase, out Vector3 langingPos, bool retry = true, bool clamp = false, float hitLimitNormalYcos = 0.866f, bool checkScreenArea = true)
	{
		langingPos = Vector3.zero;
		if (charaTransform == null)
		{
			return false;
		}

		// The start offset, ray length and both search lengths scale by skillScale; colliderHeight
		// is scaled by modelScale when a hit is lifted.
		Vector3 start = startPosBase * skillScale;
		float height = heightBase * skillScale;
		float firstLength = firstZLengthBase * skillScale;
		float secondLength = secondZLengthBase * skillScale;

		Vector3 charaPosition = charaTransform.position;
		Vector3 rayStartPos = charaPosition;

		//位置は差分になるので向いていない方向は反転する
		if (charaTransform.forward.z >= 0)
		{
			rayStartPos = charaPosition + start;
		}
		else
		{
			// When the character faces negative z, the z of the start offset and both search
			// lengths are negated so the search follows the facing; x and y offsets are kept.
			rayStartPos = charaPosition + new Vector3(start.x, start.y, -start.z);
			firstLength = -firstLength;
			secondLength = -secondLength;
		}

		float division = 1f;
		// Layer mask for the raycast and the overlap test; hitOther adds two more layers.
		int mask = 1;
		mask |= 16384;
		if (hitOther)
		{
			mask |= 268435456;
			mask |= 1073741824;
		}

		bool hitable = false;
		// hitHeight starts very low so the first valid hit passes the height test; each accepted
		// hit returns at once, so within one call the test never sees a raised value.
		float hitHeight = -10000f;
		//初期値
		rayStartPos.x = 0;
		// x has been zeroed, so every probe lies in the x = 0 plane; clamp optionally pulls the
		// start point onto the screen.
		Vector3 start2 = rayStartPos;
		if (clamp == true)
		{
			start2 = ClampScreen(start2);
		}

		float firstDire = Mathf.Sign(firstLength);
		float l = Mathf.Abs(firstLength);
		// The first pass steps start2 one unit at a time toward the sign of firstLength, including
		// both ends, so a length of 3 probes offsets 0, 1, 2 and 3. Each probe casts straight down
		// for height units and runs only while start2 is on screen.
		while (l >= 0)
		{
			Vector3 hitPoint = Vector3.zero;
			Vector3 hitNormal = Vector3.up;
			if (ContainsScreen(start2) && GoePhysics.RaycastNoTrigger(start2, Vector3.down, out hitPoint, out hitNormal, height, mask))
			{
				// Lifting the hit by the scaled collider height gives the position the character's
				// origin should take.
				hitPoint.y += colliderHeight * modelScale;
				// A hit is rejected when the normal's y component is below hitLimitNormalYcos,
				// which filters out slopes steeper than the threshold.
				if (hitPoint.y > hitHeight && hitNormal.y >= hitLimitNormalYcos)
				{
					//画面外チェック
					bool screenOut = true;
					// screenOut stays true, letting the hit through, when the hit point is on
					// screen or checkScreenArea is off.
					if (checkScreenArea == true && ContainsScreen(hitPoint) == false)
					{
						screenOut = false;
					}
					if (screenOut == true)
					{
						// A sphere of radius 0.2 on the same mask rejects points that already
						// overlap geometry or, with hitOther, other units.
						if (Physics.CheckSphere(hitPoint, 0.2f, mask) == false)
						{
							langingPos = hitPoint;
							
							hitable = true;
							hitHeight = hitPoint.y + 1;
							return true;
						}
					}
				}
			}
			start2.z += firstDire * division;
			l -= division;
		}

		// The second pass restarts from the same point toward the sign of secondLength and skips
		// offset 0, which the first pass already probed; a secondLength of -2 probes offsets -1
		// and -2.
		start2 = rayStartPos;
		if (clamp == true)
		{
			start2 = ClampScreen(start2);
		}
		float secondDire = Mathf.Sign(secondLength);
		l = Mathf.Abs(secondLength);
		l -= division;
		start2.z += secondDire * division;
		while (l >= 0)
		{
			Vector3 hitPoint = Vector3.zero;
			Vector3 hitNormal = Vector3.up;
			if (ContainsScreen(start2) && GoePhysics.RaycastNoTrigger(start2, Vector3.down, out hitPoint, out hitNormal, height, mask))
			{
				hitPoint.y += colliderHeight * modelScale;
				if (hitPoint.y > hitHeight && hitNormal.y >= hitLimitNormalYcos)
				{
					//画面外チェック
					bool screenOut = true;
					if (checkScreenArea == true && ContainsScreen(hitPoint) == false)
					{
						screenOut = false;
					}
					if (screenOut == true)
					{
						if (Physics.CheckSphere(hitPoint, 0.2f, mask) == false)
						{
							langingPos = hitPoint;
							
							hitable = true;
							hitHeight = hitPoint.y + 1;
							return true;
						}
					}
				}
			}

			start2.z += secondDire * division;
			l -= division;
		}
		//途中で見つけたらその時点で戻す
		if (hitable)
		{
			return true;
		}

		if (retry)
		{
			// One retry starts 15 units higher with retry off, so there are at most two attempts,
			// and the retry's result, fallback included, is returned.
			return CalcLandingPosition(skillScale, modelScale, charaTransform, colliderHeight, startPosBase + new Vector3(0f, 15f, 0f), firstZLengthBase, secondZLengthBase, hitOther, heightBase, out langingPos, false, clamp, hitLimitNormalYcos, checkScreenArea);
		}
		//仕方ないので開始位置が地表 ないかもわからないが・・
		langingPos = rayStartPos;
		// The fallback is the start point lowered by the full ray length, where the ray would end,
		// returned with false.
		langingPos.y -= height;
		return false;
	}

	/// <summary>
	/// スキルの緯度を算出 2012.8.29
	/// </summary>
	/// <param name="startPosBase">センターポジション</param>
	/// <param name="landingVector">着地方向ベクトル</param>
	/// <param name="dropVector">レイキャスト方向ベクトル</param>
	/// <param name="firstZLengthBase">着地方向進行量</param>
	/// <param name="secondZLengthBase">着地方向反対進行量</param>
	/// <param name="heightBase">レイキャスト方向進行量</param>
	/// <returns>値が取れた場合true</returns>
	public bool CalcLandingPositionFromVector(float skillScale, float modelScale, float colliderHeight, Vector3 startPosBase, Vector3 landingVector, Vector3 dropVector, float firstZLengthBase, float secondZLengthBase, bool hitOther, float heightBase, out Vector3 landingPos, out float landingLen, bool retry = true, float hitLimitNormalYcos = 0.866f, bool checkScreenArea = true)
	{
		// landingPos starts at the base position so it is defined on every return path.
		landingPos = startPosBase;
		landingLen = 0f;

		// Normalizing makes each step move exactly one unit along landingVector; dropVector is
		// used as given, with height as the ray length.
		landingVector.Normalize();
		float firstZLength = firstZLengthBase * skillScale;
		float secondZLength = secondZLengthBase * skillScale;
		float height = heightBase * skillScale;

		float division = 1f;
		int mask = 1;
		mask |= 16384;

		if (hitOther)
		{
			mask |= 268435456;
			mask |= 1073741824;
		}
		// Two passes are made: j = 0 uses firstZLength and j = 1 uses secondZLength. Each starts
		// again from startPosBase and moves along landingVector times the length's sign, and
		// lengths under 0.01 are skipped.
		for (int j = 0; j < 2; j++)
		{
			Vector3 start2 = startPosBase;
			float zLength = j == 0 ? firstZLength : secondZLength;
			if (Mathf.Abs(zLength) < 0.01f)
			{
				continue;
			}
			Vector3 vectorDire = landingVector * Mathf.Sign(zLength);
			float l = Mathf.Abs(zLength);
			// i is the distance from the start, so a length of 2.5 probes 0, 1 and 2; unlike the
			// z-only overload, the second pass probes offset 0 again.
			for (float i = 0.0f; i <= l; i += division)
			{
				Vector3 newpos = Vector3.zero;
				Vector3 newnormal = Vector3.up;
				if (ContainsScreen(start2) && GoePhysics.RaycastNoTrigger(start2, dropVector, out newpos, out newnormal, height, mask))
				{
					newpos.y += colliderHeight * modelScale;
					// There is no height comparison here, so the first flat, on-screen,
					// unobstructed hit wins.
					if (newnormal.y >= hitLimitNormalYcos)
					{
						bool screenOut = true;
						if (checkScreenArea == true && ContainsScreen(newpos) == false)
						{
							screenOut = false;
						}
						if (screenOut == true)
						{
							if (Physics.CheckSphere(newpos, 0.2f, mask) == false)
							{
								landingPos = newpos;
								// landingLen is the signed distance along landingVector; a hit on
								// the third probe of a negative second length gives -2.
								landingLen = i * Mathf.Sign(zLength);
								return true;
							}
						}
					}
				}
				start2 += vectorDire * division;
			}
		}
		//解析失敗時の処理
		//１セット当たり15.0f移動する
		if (retry)
		{
			// As in the other overload, a single retry starts 15 units higher.
			return CalcLandingPositionFromVector(skillScale, modelScale, colliderHeight, startPosBase + new Vector3(0f, 15f, 0f), landingVector, dropVector, firstZLengthBase, secondZLengthBase, hitOther, heightBase, out landingPos, out landingLen, false, hitLimitNormalYcos, checkScreenArea);
		}
		//仕方ないのでとりあえず前に出せる位置
		landingPos = startPosBase;
		// The fallback lowers y by the ray length whatever direction dropVector has, and reports a
		// length of 0.
		landingPos.y -= height;
		landingLen = 0f;
		return false;
	}

	//攻撃順に従って次に攻撃予定のPBCを返却する 2012.9.21
	public BriterenPlayerBattleController2 GetNextAttackCharacter(BriterenPlayerBattleController2 pbc, bool checkSupporter = false)
	{
		if (pbc == null)
		{
			return null;
		}
		// If pbc has already shot, every eligible player is a candidate; otherwise only players
		// with a larger attack order are. The lowest order wins, and ties go to the earlier list
		// entry. With curOrder 2, not shot, and candidates at orders 1, 3 and 5, the result is the
		// order 3 player.
		bool isEndPlayer = pbc.IsShot();
		int curOrder = pbc.GetAttackOrder();

		//サポータがいる場合はストーリーでは出さないようにする
		if (checkSupporter && isEndPlayer && supporterUnits.Count > 0 && IsBattleWaveType(NorvaLix.BattleWaveType.Normal))
		{
			return null;
		}

		BriterenPlayerBattleController2 result = null;
		// 10000 is the starting bound, so a player whose order is 10000 or more is never chosen.
		int nextOrder = 10000;
		foreach (BriterenPlayerBattleController2 p in playerUnits)
		{
			if (p == null)
			{
				continue;
			}
			// Players whose Check2ndSkillExec is false or whose battle turn is below 1 are never
			// candidates.
			if (p.Check2ndSkillExec() == false)
			{
				continue;
			}
			if (p.GetBattleTurn() < 1)
			{
				continue;
			}
			int order = p.GetAttackOrder();
			if (isEndPlayer == false)
			{
				//既にシュートしていた場合は自分より大きくなければいけない
				if (order <= curOrder)
				{
					continue;
				}
			}
			if (order < nextOrder)
			{
				nextOrder = order;
				result = p;
			}
		}
		return result;
	}

	//エリアに続くターゲットを探して配列からのIDを返却する 2012.9.26
	public List<int> SearchUnit(SearchUnitAreaMode areaMode, Vector3 pos, Vector3 size, Vector3 basePos, SearchUnitSortMode sortMode, bool player, bool enemy, bool coin, bool item = false)
	{
		// Lists are scanned in the order player, enemy, coin, item. Coins are searched only when
		// nothing has matched yet, and items only when still nothing has matched.
		List<int> result = new List<int>();
		List<float> lengthArray = new List<float>();
		ArrayList useArray = null;
		for (int i = 0; i < 4; i++)
		{
			bool noCheckActive = false;
			useArray = null;
			if (i == 0 && player)
			{
				useArray = playerUnits;
			}
			else if (i == 1 && enemy)
			{
				useArray = enemyUnits;
			}
			else if (i == 2 && result.Count <= 0 && coin)
			{
				useArray = coinUnits;
				noCheckActive = true;
			}
			else if (i == 3 && result.Count <= 0 && item)
			{
				useArray = itemUnits;
				noCheckActive = true;
			}
			if (useArray == null)
			{
				continue;
			}
			for (int n = 0; n < useArray.Count; n++)
			{
				// Entries that are not controllers are skipped; coins and items skip the IsBattle
				// check.
				NorvaLixController2 battleController = useArray[n] as NorvaLixController2;
				if (battleController != null)
				{
					//アイテム、コイン以外はアクティブを見る
					if (noCheckActive == false && !battleController.IsBattle())
					{
						continue;
					}
					Vector3 iTargetPoint;
					float iTargetRadius = 1f;
					battleController.GetTargetPointAndRadius(out iTargetPoint, out iTargetRadius);
					// x is dropped from both offsets, so distances are measured in the y-z plane.
					// The offset from pos decides the range test, and the offset from basePos
					// decides the sort.
					Vector3 diffVec = iTargetPoint - pos;
					diffVec.x = 0f;
					Vector3 diffVec2 = iTargetPoint - basePos;
					diffVec2.x = 0f;

					bool success = false;
					if (areaMode == SearchUnitAreaMode.Sphere)
					{
						// Sphere mode measures the gap to the target's surface, clamped at 0. A
						// target 5 away with radius 1 gives 4, which passes when size.x is at
						// least 4.
						float bcLength = Mathf.Max(diffVec.magnitude - iTargetRadius, 0f);
						if (bcLength <= size.x)
						{
							success = true;
						}
					}
					else if (areaMode == SearchUnitAreaMode.Box)
					{
						// Box mode reduces the y and z gaps by the radius and compares them with
						// size.y and size.z; neither mode uses size.x for boxes.
						float heightLength = Mathf.Max(Mathf.Abs(diffVec.y) - iTargetRadius, 0f);
						float depthLength = Mathf.Max(Mathf.Abs(diffVec.z) - iTargetRadius, 0f);
						if (heightLength <= size.y && depthLength <= size.z)
						{
							success = true;
						}
					}

					if (success)
					{
						int id = battleController.GetID();
						if (sortMode == SearchUnitSortMode.Random)
						{
							// Each new id is swapped with a random index, possibly its own, which
							// shuffles the list as it grows.
							result.Add(id);
							if (result.Count > 1)
							{
								int backIndex = result.Count - 1;
								int randomIndex = Random.Range(0, result.Count);
								int temp = result[backIndex];
								result[backIndex] = result[randomIndex];
								result[randomIndex] = temp;
							}
						}
						else if (sortMode == SearchUnitSortMode.MinLength || sortMode == SearchUnitSortMode.MaxLength)
						{
							// The id is inserted before the first entry with a larger (MinLength)
							// or smaller (MaxLength) stored length, so equal lengths keep scan
							// order; lengthArray runs parallel to result and is filled only in
							// these two modes.
							float bcLength = Mathf.Max(diffVec2.magnitude - iTargetRadius, 0f);
							if (result.Count > 0)
							{
								int insertPosition = -1;
								for (int m = 0; m < result.Count; m++)
								{
									if(((sortMode == SearchUnitSortMode.MinLength && lengthArray[m] > bcLength) ||
									    (sortMode == SearchUnitSortMode.MaxLength && lengthArray[m] < bcLength)))
									{
										insertPosition = m;
										break;
									}
								} 
								if (insertPosition >= 0)
								{
									result.Insert(insertPosition, id);
									lengthArray.Insert(insertPosition, bcLength);
								}
								else
								{
									result.Add(id);
									lengthArray.Add(bcLength);
								}
							}
							else
							{
								result.Add(id);
								lengthArray.Add(bcLength);
							}
						}
						else
						{
							// Any other sort mode keeps scan order.
							result.Add(id);
						}
					}
				}
			}
		}
		return result;
	}

	//アクティブな敵の数を数えて返す
	public int CheckAliveEnemyCount()
	{
		int enemyNum = 0;
		foreach (NorvaLixController2 bc in enemyUnits)
		{
			// Only units that still exist and report IsRunning are counted.
			if (bc && bc.IsRunning())
			{
				enemyNum++;
			}
		}
		return enemyNum;
	}

	//瞬間死復帰特性ヒロインを設定する
	public void SetInstantDeathDefenseBuff()
	{
		// The feature is added to each entry of playerUnits.
		for (int i = 0; i < playerUnits.Count; ++i)
		{
			BriterenPlayerBattleController2 player = playerUnits[i] as BriterenPlayerBattleController2;
			player.AddFeature(NorvaLix.UnitFeature.InvalidInstantDeath);
		}
	}

	//反射ダメージ無効特性ヒロインを設定する
	public void SetInvalidReflectDamageBuff()
	{
		for (int i = 0; i < playerUnits.Count; ++i)
		{
			BriterenPlayerBattleController2 player = playerUnits[i] as BriterenPlayerBattleController2;
			player.AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
		}
	}

	public string GetStageItemAssetPath(NorvaLix.StageItem stageItemType)
	{
		// The enum value is used as the list index; an out-of-range value gives an empty string.
		int itemType = (int)stageItemType;
		if (itemType >= 0 && itemType < stageItemAssetPaths.Count)
		{
			return stageItemAssetPaths[itemType];
		}
		return string.Empty;
	}

	//装着系装備をすべてのビートバンダーに入れ直す。ただし、過負荷装備以外は効果変化がないので、対象装備以外はスルーする
	private void SetInstallationEquipParam()
	{
		// 過負荷装備しているかチェック
		int firstAcceItemCategory = 0;
		int secondAcceItemCategory = 0;
		// Both princess accessory slots are read; the category is looked up only for IDs above 0
		// and stays 0 otherwise.
		int firstPArmId = GoeUserStatusManager.Instance.GetPrincessAcceItemId((int)PrincessAcceNo.First);
		int secondPArmId = GoeUserStatusManager.Instance.GetPrincessAcceItemId((int)PrincessAcceNo.Second);
		if (firstPArmId > 0)
		{
			firstAcceItemCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", firstPArmId, "category");
		}
		if (secondPArmId > 0)
		{
			secondAcceItemCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", secondPArmId, "category");
		}

		// When either slot has category 205, InitParam is run again on each installation equip
		// component under princessUnit; GetComponentsInChildren without arguments returns only
		// active ones.
		if (firstAcceItemCategory == 205 || secondAcceItemCategory == 205)
		{
			GoeAvatarNormalInstallationEquip[] installEquip = princessUnit.gameObject.GetComponentsInChildren<GoeAvatarNormalInstallationEquip>();
			if (installEquip != null)
			{
				foreach (var equip in installEquip)
				{
					equip.InitParam();
				}
			}
		}
	}

	/// <summary>
	/// プレイヤ限定のキャラクターの回避運動を実行する
	/// </summary>
	/// <param name="bc">battle controller</param>
	/// <returns>回避出来たらtrue 出来なかったときfalse</returns>
	public bool EscaleColisionCharacter(NorvaLixController2 bc)
	{
		// Any unit that is not a player gets false and is not moved.
		BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;
		if (pbc == null)
		{
			return false;
		}
		BriterenPlayerBattleController2.EscapeCollisionInfo info = pbc.escapeCollisionInfo;

		Vector3 foundPosition;
		// The search radius is optionally multiplied by the power-up scale, and only while
		// power-up sweets are active.
		float checkDistance = info.checkRadius;
		if (info.usePowerUpScale)
		{
			checkDistance *= pbc.CheckPowerUpSweets() ? pbc.GetPowerUpScale() : 1f;
		}
		// The start direction is taken to world space, then x is dropped and the vector
		// normalized, so the search stays in the y-z plane.
		Vector3 sphereStartDirection = pbc.myTransform.TransformDirection(info.searchStartDirection);
		sphereStartDirection.x = 0;
		sphereStartDirection.Normalize();
		// The mask combines the unit's own hit layers with one more bit.
		int mask = pbc.GetHitLayerMask(false, true, true, false);
		mask |= 1;
		bool result = SearchEscapeColisionPoint(pbc.myTransform.position, checkDistance, info.stepCount, info.stepLength, 8, mask, sphereStartDirection, out foundPosition);
		if (result)
		{
			// The found position is applied directly, and a non-kinematic rigidbody has both
			// velocities zeroed so it does not keep its earlier motion.
			pbc.myTransform.position = foundPosition;
			if (pbc.myRigidbody != null && pbc.myRigidbody.isKinematic == false)
			{
				pbc.myRigidbody.velocity = Vector3.zero;
				pbc.myRigidbody.angularVelocity = Vector3.zero;
			}
		}
		return result;
	}
}
