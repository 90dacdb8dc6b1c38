/*
 * Picks which tap or normal skill the character uses from three sets: normal, close-range and
 * fixed-damage. The choice depends on the distance to the target and on the target's defense.
 * Tuning values start from the inspector and are overwritten by the avatar body's data, which
 * loads at the first Standby mode or on the first range check. An onmyouji system gets every
 * lifecycle and mode event and refills ofuda before each tap, normal or hit skill. Each forward
 * uses that field directly, so it must be set before the component runs.
 */
using UnityEngine;
using System.Collections;

public class GoeIemotoPlayerBattleController : GoeEvolvedPlayerBattleController {

	/// <summary>
	/// Becomes true once SetBodyData succeeds. While it is false, a Standby transition and both
	/// skill checks retry the load, and the inspector values stay in use until then.
	/// </summary>
	private bool dataLoaded = false;


	[Header("御札設定")]
	public GoeOnmyoujiSystem onmyoujiSystem = null;

	[Header("近距離スキル設定")]
	public float closeRangeLine = 10.0f;
	public float scaleUpRate = 1.5f;
	
	/// <summary>
	/// Shift of the zone's centre from the player. Its z is multiplied by forward.z so it follows
	/// the facing, and x is dropped later because both points have x zeroed.
	/// </summary>
	public Vector3 offsetCRLinePos = Vector3.zero;

	/// <summary>
	/// Indexed by the skill index given to GoTapSkill or GoNormalSkill. An index outside the array
	/// yields no name.
	/// </summary>
	public string[] closeRangeTapSkillNames = new string[5];
	public string[] closeRangeSkillNames = new string[5];
	public string[] closeRangeLeftSkillNames = new string[5];

	
	[Header("固定ダメージスキル設定")]
	public int fixDamageRate = 50;
	/// <summary>
	/// Minimum target defense (GetDefPower) for fixed-damage skills. With the default, only targets
	/// at 100000000 or above qualify.
	/// </summary>
	public float fixDamageDefense = 100000000.0f;

	public string[] fixDamageTapSkillNames = new string[5];
	public string[] fixDamageSkillNames = new string[5];
	public string[] fixDamageLeftSkillNames = new string[5];


	/// <summary>
	/// FixDamage can only result when the close-range test already passed; see CheckUseSkillType.
	/// </summary>
	public enum SkillType {
		Normal,
		CloseRange,
		FixDamage,
	}


	/// <summary>
	/// Draws the close-range zone as a yellow wire sphere. The centre and radius math matches
	/// CheckUseCloseRangeSkill, so the gizmo shows the zone actually tested.
	/// </summary>
	void OnDrawGizmos() {
		Vector3 pos1 = myTransform.position;
		pos1.y += 50.0f;
		pos1.z += closeRangeLine * myTransform.forward.z;

		Vector3 pos2 = myTransform.position;
		pos2.y -= 50.0f;
		pos2.z += closeRangeLine * myTransform.forward.z;

		Vector3 offsetPos = offsetCRLinePos;
		float visualRange = closeRangeLine;
		if (CheckPowerUpSweets()) {
			visualRange *= scaleUpRate;
		}
		offsetPos.z = offsetPos.z * myTransform.forward.z;
		Vector3 pos3 = myTransform.position + offsetPos;
		pos3.x = 0.0f;

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(pos3, visualRange);
	}

	/// <summary>
	/// Adds each non-empty name from the six close-range and fixed-damage arrays after the base
	/// names, then lets the onmyouji system add its own. Duplicates are not filtered here.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		foreach (string friendlyname in closeRangeTapSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in closeRangeSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in closeRangeLeftSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}

		foreach (string friendlyname in fixDamageTapSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in fixDamageSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in fixDamageLeftSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}

		onmyoujiSystem.getAssetBundleNames(abnames);
	}

	protected override void OnDisable() {
		base.OnDisable();
		onmyoujiSystem.OnDisable();
	}

	protected override void Update() {
		base.Update();
		onmyoujiSystem.Update(this);
	}

	protected override void LateUpdate() {
		base.LateUpdate();
		onmyoujiSystem.LateUpdate(this);
	}

	public override void SetNowMode(NorvaLix.CharaMode mode) {

		// Returning on an unchanged mode means modeStartTime and the mode-change hooks only run on
		// real transitions.
		if (nowMode == mode) { 
			return;
		}

		// モード退避
		NorvaLix.CharaMode oldmode = nowMode;

		// 違ったら新モードに
		nowMode = mode;
		
		// モードの開始時間をセットする
		modeStartTime = Time.time;
		
		switch(nowMode) {
			
		// Defeat, death and leaving the field clear all skill buffs. The Win case below keeps them
		// and only notifies the onmyouji system.
		case NorvaLix.CharaMode.Dead:
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:
			
			// バトル負け時、死亡時はステータス上昇をリセット
			ResetAllSkillBuff(true);
			
			break;
			
		case NorvaLix.CharaMode.Win:
			
			// バトル勝利時はステータス上昇をリセットしない
			onmyoujiSystem.SetNowMode(this);
			
			break;
			
		}
		
		// モード変更チェック
		battleChangeMode(oldmode);

		// ボディのセッティング
		if (mode == NorvaLix.CharaMode.Standby && !dataLoaded) {
			// Loads body data only until it succeeds. A missing body or data component makes
			// SetBodyData return false, so a later Standby or skill check tries again.
			dataLoaded = SetBodyData();
		}
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		base.battleChangeMode(oldmode);
		
		// The onmyouji system is told after the base has handled the change and receives the
		// current skillLevel.
		onmyoujiSystem.battleChangeMode(this, skillLevel);
	}

	public override void RestartSkillPreView() {
		// Replaces the base preview restart completely; base.RestartSkillPreView is not called.
		onmyoujiSystem.RestartSkillPreView(this, skillLevel);
	}
	
	// ボディのデータをセットする
	private bool SetBodyData() {
		// AvaterBody取得
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		// On failure no field is touched, so the inspector values remain in use.
		if (body == null) { 
			return false;
		}
		
		// バトルデータゲット
		BriterenMagicaPlayerBodyData bdata = body.GetComponent<BriterenMagicaPlayerBodyData>();
		if (bdata == null) { 
			return false;
		}		
		
		// データ取得
		closeRangeLine = bdata.GetFloatData(0);
		// Body data layout: float slot 0 is the zone radius, int slot 0 the chance, float slot 1
		// the defense threshold, float slot 2 the scale rate, and float slots 3 to 5 the offset x,
		// y, z.
		fixDamageRate = bdata.GetIntData(0);
		fixDamageDefense = bdata.GetFloatData(1);
		scaleUpRate = bdata.GetFloatData(2);
		offsetCRLinePos.x = bdata.GetFloatData(3);
		offsetCRLinePos.y = bdata.GetFloatData(4);
		offsetCRLinePos.z = bdata.GetFloatData(5);

		return true;
	}

	#region スキル
	public override void GoTapSkill(int index) {
		string skillName = null;

		// Ofuda are refilled on every tap, even when no skill name resolves below.
		onmyoujiSystem.RestoreOfuda(this, onmyoujiSystem.attackRestoreCount, skillLevel);

		// アバター側から技名を取得
		if (myAvatar) {
			// A name from the avatar always wins. The class arrays are only used when this stays
			// null.
			skillName = myAvatar.GetTapSkillAssetName(index);
		}
		
		// 伝説武器から取得できなかったら
		if (skillName == null) {
			// An empty string from the avatar is not null, so it skips this fallback, and then the
			// IsNullOrEmpty check below fires nothing.
			string[] skills = null;
			SkillType skilltype = CheckUseSkillType();
			switch (skilltype) {
			case SkillType.Normal:
				skills = tapSkillNames;
				break;
				
			case SkillType.CloseRange:
				skills = closeRangeTapSkillNames;
				break;
				
			case SkillType.FixDamage:
				skills = fixDamageTapSkillNames;
				break;
			}
			
			// 配列内で存在したらそれに
			if (skills != null && index >= 0 && index < skills.Length) {
				skillName = skills[index];
			}
		}

		// 技名が取れていたら技使用
		if (!string.IsNullOrEmpty(skillName)) {
			goSkill(skillName, true);
			// The camera is adjusted only when a skill name was found and used.
			adjustTapSkillCamera();
		}
		
		return;
	}
	
	public override void GoNormalSkill(int index, bool isMain) {
		string skillName = null;

		onmyoujiSystem.RestoreOfuda(this, onmyoujiSystem.attackRestoreCount, skillLevel);

		// アバター側から技名を取得
		if (myAvatar) {
			// Same lookup order as GoTapSkill, but the fallback arrays also split by facing. For
			// example, facing left, near the target and failing the roll selects
			// closeRangeLeftSkillNames[index].
			skillName = myAvatar.GetNormalSkillAssetName(index, CheckRightDirection());
		}

		// 伝説武器から取得できなかったら
		if (skillName == null) {
			string[] skills = null;
			SkillType skilltype = CheckUseSkillType();
			if (CheckRightDirection()) {	
				switch (skilltype) {
				case SkillType.Normal:
					skills = normalSkillNames;
					break;

				case SkillType.CloseRange:
					skills = closeRangeSkillNames;
					break;

				case SkillType.FixDamage:
					skills = fixDamageSkillNames;
					break;
				}
			} else {
				switch (skilltype) {
				case SkillType.Normal:
					skills = leftNormalSkillNames;
					break;
				
				case SkillType.CloseRange:
					skills = closeRangeLeftSkillNames;
					break;
				
				case SkillType.FixDamage:
					skills = fixDamageLeftSkillNames;
					break;
				}
			}

			// 配列内で存在したらそれに
			if (skills != null && index >= 0 && index < skills.Length) {
				skillName = skills[index];
			}
		}
		
		// 技名が取れていたら技使用
		goSkill(skillName, isMain);
	}

	public override void GoHitSkill() {
		// Refills ofuda before the base hit skill runs.
		onmyoujiSystem.RestoreOfuda(this, onmyoujiSystem.attackRestoreCount, skillLevel);
		base.GoHitSkill();
	}
	#endregion スキル



	#region スキル使い分け

	/// <summary>
	/// Nesting means the random fixed-damage roll only happens when the target is near. A far
	/// target always gives Normal; near plus roll plus defense gives FixDamage; near alone gives
	/// CloseRange.
	/// </summary>
	private SkillType CheckUseSkillType() {
		SkillType skilltype = SkillType.Normal;
		
		if (CheckUseCloseRangeSkill()) {
			if (CheckUseFixDamageSkill()) {
				skilltype = SkillType.FixDamage;
			} else {
				skilltype = SkillType.CloseRange;
			}
		}
		
		return skilltype;
	}

	// 近距離しきい値をチェックして　近距離技を選択できるか？
	private bool CheckUseCloseRangeSkill() {
		// With no target position, neither special set can be chosen.
		if (!isTargetPos) {
			return false;
		}
		if (!dataLoaded) {
			dataLoaded = SetBodyData();
		}
		
		bool ret = false;
		
		Vector3 targetPosition = targetPos;
		// Both points have x zeroed, so distance is measured only in the y-z plane.
		targetPosition.x = 0.0f;
		
		Vector3 offsetPos = offsetCRLinePos;
		offsetPos.z = offsetPos.z * myTransform.forward.z;
		Vector3 myPos = myTransform.position + offsetPos;
		myPos.x = 0.0f;
		float distance = Vector3.Distance(targetPosition, myPos);
		// Measures to the target's surface. For example, centres 12 apart with targetR 3 give 9,
		// which is under 10, so the close-range set is used.
		distance -= targetR;
		float useline = closeRangeLine;
		if (CheckPowerUpSweets()) {
			useline *= scaleUpRate;
		}
		if (distance < useline) {
			ret = true;
		}
		
		return ret;
	}

	// 固定ダメージ条件チェック
	private bool CheckUseFixDamageSkill() {
		if (!isTargetPos) {
			return false;
		}
		if (!dataLoaded) {
			dataLoaded = SetBodyData();
		}
		
		// 確率判定
		int r = Random.Range(0, 100);
		if (r >= fixDamageRate) {
			return false;
		}
		
		bool ret = false;
		
		// A target id with no controller yields false.
		NorvaLixController2 target = GoeSkillPoolManager.Instance.GetBattleController(targetId);
		if (target != null) {
			float targetdef = target.GetDefPower();
			if (targetdef >= fixDamageDefense) {
				ret = true;
			}
		}

		return ret;
	}
	#endregion スキル使い分け

}
