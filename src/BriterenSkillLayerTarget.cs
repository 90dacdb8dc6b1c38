/*
 * Holds serialized options for which layers a skill hit may touch, turns them into a bitmask in
 * Init, and answers hit queries against that mask. The mask starts at zero, so CheckHitLayer and
 * GetHitLayer match nothing until Init has run. RemoveHitLayer can narrow the mask afterwards.
 * CheckHitBattleController applies the summon and dead-only filters separately from the mask, and
 * only when useData is set.
 */
using UnityEngine;

/// <summary>
/// スキル当たり判定レイヤー情報.
/// </summary>
[System.Serializable]
public class BriterenSkillLayerTarget{

	/// <summary>
	/// データを使用するかどうか.
	/// </summary>
	public bool useData = false;

	/// <summary>
	/// 敵ヒットレイヤーを含むかどうか.
	/// </summary>
	public bool hitEnemy = false;

	/// <summary>
	/// 味方ヒットレイヤーを含むかどうか.
	/// </summary>
	public bool hitFriend = false;

	/// <summary>
	/// ギミックヒットレイヤーを含むかどうか.
	/// </summary>
	public bool hitGimmick = false;

	/// <summary>
	/// 地面
	/// </summary>
	public bool hitGround = false;

	/// <summary>
	/// 召喚キャラも含める
	/// </summary>
	public bool hitSummon = true;

	/// <summary>
	/// 死亡キャラのみ.
	/// </summary>
	public bool deadOnly = false;

	/// <summary>
	/// 当たり判定レイヤー.
	/// </summary>
	int hitLayerMask = 0;


	/**
	 *	初期化処理
	 */
	public void Init(GameObject obj)
	{
		// Cleared first, so a repeated Init rebuilds the mask instead of adding to it, and a null
		// object leaves it empty.
		hitLayerMask = 0;

		if (obj == null)
			return;

		int layer = obj.layer;

		// The source object's layer chooses the group; each group maps hitEnemy, hitFriend and
		// hitGround to its own set of bits.
		if (layer == 31 ||
			layer == 15 ||
			layer == 23 ||
			layer == 28)
		{
			//PlayerHit
			if (hitEnemy)
			{
				hitLayerMask |= 1 << 30;
				hitLayerMask |= 1 << 26;
			}
			if (hitFriend) hitLayerMask |= 1 << 31;
			if (hitGround) hitLayerMask |= 1 << 0;
		}
		else if (layer == 30)
		{
			//EnemyHit
			if (hitEnemy) hitLayerMask |= 1 << 31;
			if (hitFriend) hitLayerMask |= 1 << 30;
			if (hitGround)
			{
				hitLayerMask |= 1 << 0;
				hitLayerMask |= 1 << 14;
			}
		}
		else if (layer == 29)
		{
			//OtherHit
			if (hitEnemy)
			{
				hitLayerMask |= 1 << 30;
				hitLayerMask |= 1 << 26;
			}
			if (hitFriend) hitLayerMask |= 1 << 31;
			if (hitGround) hitLayerMask |= 1 << 0;
		}
		else
		{
			// For any other layer only hitEnemy has an effect; hitFriend and hitGround are
			// ignored.
			if (hitEnemy)
			{
				hitLayerMask |= 1 << 31;
				hitLayerMask |= 1 << 30;
			}
		}

		// The gimmick and dead-only bits are added whatever the source layer is.
		if (hitGimmick) hitLayerMask |= 1 << 28;

		if (deadOnly) hitLayerMask |= 1 << 25;
	}


	/**
	 *	判定LayerMaskを取り除きます
	 */
	public void RemoveHitLayer(int targetLayer)
	{
		// Masking with 0x1F keeps the shift between 0 and 31; for example, 33 clears bit 1.
		hitLayerMask = hitLayerMask & ~(1 << (targetLayer & 0x1F));
	}


	/**
	 *	ターゲットのレイヤがマスク対象に含まれるか判定
	 */
	public bool CheckHitLayer(int targetLayer)
    {
        // C# uses only the low five bits of an int shift count, so an out-of-range layer wraps
        // here in the same way.
        return ((hitLayerMask & (1 << targetLayer)) != 0);
	}


	/**
	 *	コライダに対してレイヤマスク判定を行います
	 */
    public bool CheckHitLayer(Collider targetCol)
    {
        // A null collider counts as no hit.
        if (targetCol != null)
            return CheckHitLayer(targetCol.gameObject.layer);
		
		return false;
    }

	/**
	 *	レイヤマスク取得
	 */
	public int GetHitLayer()
	{
		return hitLayerMask;
	}



	/**
	 *	ターゲットがバトルコントローラが一致する場合のみヒット判定...等
	 */
	public bool CheckHitBattleController(NorvaLixController2 bc )
	{
		// With useData off every controller passes; with it on, summons fail when hitSummon is
		// false, and characters that are not dead fail when deadOnly is set.
		if( useData){
			// 各データをチェック
			if( hitSummon == false){
				if( bc.myUnitType == NorvaLix.UnitType.Summon){
					return false;
				}
			}
			
			// 死亡キャラのみ
			if( deadOnly){
				if( bc.GetNowMode() != NorvaLix.CharaMode.Dead){
					return false;
				}
			}
		}

		return true;
	}

}
