/*
 * Keeps a flying player character airborne. In standing, skill, step, win, lose and resurrection
 * modes it turns off rigidbody gravity and raises drag so the character holds its height, and in
 * other modes it restores gravity and the base drag. battleChangeMode applies this once per mode
 * change and also starts or ends a hover skill, while Update re-applies the same physics settings
 * every frame and leaves Shot mode untouched.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 自機キャラ制御
/// </summary>
[ExecuteInEditMode]
public class GoeFlightPlayerBattleController : BriterenPlayerBattleController2
{
	[HideInInspector]
	public string hoveringSkillName = null;

	[Header("空中浮遊設定"), HideInInspector]
	public float horizonLockDrag = 5f;
	[HideInInspector]
	public bool useFlight = true;

	bool hoveringFlag = false;
	/// <summary>
	/// Skill object started by SetHoveringSkill; it is kept so the skill is not started twice and
	/// can be ended later.
	/// </summary>
	GameObject nowHoveringSkillObject = null;

	/// <summary>
	/// 必要AssetBundle名リストに内部情報のAssetBundle名を追加
	/// </summary>
	/// <param name="abnames">名称リスト</param>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);

		// Added even when null or empty.
		abnames.Add (this.hoveringSkillName);
	}

	protected override void Update ()
	{
		base.Update();

		if (useFlight) {
			bool isStop = false;
			// Shot returns before any rigidbody change, so the gravity and drag already in place
			// stay; modes not listed count as moving.
			switch (this.nowMode) {
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.Standby:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.Resurrection:
				isStop = true;
				break;
			case NorvaLix.CharaMode.Shot:
				// ショット中は水平停止処理を抑止
				return;
			}
			if (this.myRigidbody == null) {
				return;
			}
			if (isStop) {
				if (this.myRigidbody.useGravity) {
					this.myRigidbody.useGravity = false;
				}
				// Compared first so the property is written only when it differs. Example:
				// horizonLockDrag 5 and addRigidbodyDrag 0.5 give a drag of 5.5 while stopped and
				// 0.5 while moving.
				if (this.myRigidbody.drag != (this.horizonLockDrag + addRigidbodyDrag)) {
					this.myRigidbody.drag = this.horizonLockDrag + addRigidbodyDrag;
				}
			} else {
				if (!this.myRigidbody.useGravity) {
					this.myRigidbody.useGravity = true;
				}
				if (this.myRigidbody.drag != addRigidbodyDrag) {
					this.myRigidbody.drag = addRigidbodyDrag;
				}
			}
		}
	}

	/**
	 * モード切替
	 */
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode (oldmode);

		// 重量制御
		if (useFlight) {
			bool isStop = false;
			switch (this.nowMode) {
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.Resurrection:
				isStop = true;
				break;
			case NorvaLix.CharaMode.Standby:
				isStop = true;
				break;
			// Dead, DeadOut, RouletteWait and any unlisted mode, Shot included, fall to the else
			// branch, restoring gravity and ending the hover skill.
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.RouletteWait:
				break;
			}
			if (isStop) {
				this.myRigidbody.drag = this.horizonLockDrag + addRigidbodyDrag;
				this.myRigidbody.useGravity = false;
				this.SetHoveringSkill ();
			} else {
				this.ResetRigidbodyDrag ();
				this.myRigidbody.useGravity = true;
				this.ClearHoveringSkill ();
			}
		}
	}

	/**
	 * ホバリングスキルを発動させる
	 */
	public void SetHoveringSkill()
	{
		if (this.nowHoveringSkillObject == null) {
			if (!string.IsNullOrEmpty (this.hoveringSkillName)) {
				// The returned object is kept so ClearHoveringSkill can end this exact instance.
				this.nowHoveringSkillObject = this.mySkillManager.ExecParallelAssetPoolSkill (this.hoveringSkillName);
			}
		}
	}
	/**
	 * ホバリングスキルを削除
	 */
	public void ClearHoveringSkill()
	{
		// Unity's null check also treats a destroyed object as absent; the reference is dropped
		// whether or not it carried a GoeSkill2.
		if (this.nowHoveringSkillObject) {
			var sksc = this.nowHoveringSkillObject.GetComponent<GoeSkill2>();
			if (sksc) {
				sksc.EndSkill ();
			}
			this.nowHoveringSkillObject = null;
		}
	}

	/// <summary>
	/// 透明化アニメーション
	/// </summary>
	public override void SetAlphaAnimation (float alpha, float animeTime, bool no2)
	{
		base.SetAlphaAnimation (alpha, animeTime, no2);
		// Fading fully out ends the hover skill; it is restarted only by a later mode change into
		// a stop mode.
		if (alpha <= 0f) {
			ClearHoveringSkill();
		}
	}

}
