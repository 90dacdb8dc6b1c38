/*
 * Moves an owner battle controller in a coroutine: it waits out hit stop, finds a target if none
 * was set, plays the start skill and fades out, relocates, plays the end skill, fades in and
 * clears the target. GoTeleport does nothing until Init stores the owner. The parameterless
 * GoTeleport computes the destination from the type, the offset and the owner's scale and facing.
 * The overload with a position uses that position as given and waits the teleport time before
 * moving instead of after.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LXボスのテレポート用ユーティリティ.
/// </summary>
[System.Serializable]
public class GoeTeleportSystem {

    public enum TeleportState
    {
        Default,		// デフォルト.
        Ready,			// テレポート準備.
        Moving,			// テレポート移動中.
        End,			// テレポート終了.
    }
    public enum TeleportType
    {
        ToOffset,		// 自身の現在地からオフセット分テレポート.
        ToTarget,		// ターゲットの位置にテレポート.
        ToTargetWeak,		// ターゲットの一番近い弱点の位置にテレポート.
        ToPosition,		// 指定位置にテレポート.
    }

    // テレポート移動のスキル.
    public string		startMoveSkillName;
    public string		endMoveSkillName;
    // テレポート所要時間.
    public float		teleportTime = 0.5f;
    public float		fadeOutTime = 0.25f;
    public float		fadeInTime = 0.1f;
    public float		fadeInWait;		// フェード開始から移動スキルを抜けるまでにかかる時間.

    // テレポートのオフセット値.
    public Vector3			offsetPos = Vector3.zero;

    // テレポートタイプ.
    public TeleportType 	type;

    // 共通スキルかどうか.パッシブスキルで共通テレポートの場合はtrueにする.
    public bool				useAsGlobal;

    /// <summary>
    /// When true, the y and z of offsetPos are added unscaled; otherwise both are multiplied by the
    /// owner avatar's scale, and x never is.
    /// </summary>
    public bool ignoreScale;

    // 現在の状態.
    private TeleportState	state = TeleportState.Default;

    // 自分のBattleController.
    private NorvaLixController2		ownerBC;
    // テレポート対象のBattleController.
    private NorvaLixController2		targetBC;

    /// <summary>
    /// Under ToTargetWeak, a target whose popEnemyID is listed here is reached at its avatar target
    /// point instead of a nearby weak point.
    /// </summary>
    [SerializeField]
    private List<int>		invalidWeakPointEnemyIDList = new List<int>(
            new int[]
            {
                    8040, 8041, 8042, 8043, 8540, 8541, 108040, 108041, 108042, 108043, 167040, 167042,
                    622040, 622041, 622043, 622044,
            }
    );

    // アセットバンドルのリストを取得します.
    public void getAssetBundleNames(ArrayList abnames)
    {
            // 移動スキルのアセットバンドル
            abnames.Add(this.startMoveSkillName);
            abnames.Add(this.endMoveSkillName);
    }

    /// <summary>
    /// Read-only; it is changed only by ReadyFotTeleport, GoTeleport and EndTeleport.
    /// </summary>
    public TeleportState State
    {
                    get { return this.state; }
    }
    // 初期化処理.
    public void Init(NorvaLixController2 bc)
    {
        this.ownerBC = bc;
    }
    // テレポートターゲットを渡す.
    public void SetTarget(NorvaLixController2 target)
    {
        this.targetBC = target;
    }
    // テレポート準備.
    public void ReadyFotTeleport()
    {
        this.state = TeleportState.Ready;
        this.ownerBC.FixedLeftRightTransform();
        // ターゲットが無い場合はパネルからターゲットを特定する.
        if (this.targetBC == null)
        {
            // A target set by SetTarget takes precedence; otherwise the pool lookup by the owner's
            // enemy target ID may still leave targetBC null, which the ToTargetWeak branch
            // tolerates.
            int tid = this.ownerBC.GetEnemyTargetID();
            NorvaLixController2 targetBC = GoeSkillPoolManager.Instance.GetBattleController( tid );
            this.targetBC = targetBC;
        }
    }
    // テレポート終了.
    public void EndTeleport()
    {
        this.state = TeleportState.End;
        // Clearing the target makes the next teleport look it up again unless SetTarget is called
        // first.
        this.targetBC = null;
    }
    //----------------------------------------------------------------------------
    // テレポートを行う.
    public IEnumerator GoTeleport()
    {
        // オーナーが消滅していないか確認する.
        if (this.ownerBC == null)
        {
            yield break;
        }
        // Polled at each frame end, so the teleport cannot begin during a hit stop; state stays
        // unchanged meanwhile.
        while (this.ownerBC.mySkillManager.IsHitStop())
        {
            yield return new WaitForEndOfFrame();
        }

        // テレポート準備.
        this.ReadyFotTeleport();

        // 移動状態に遷移.
        this.state = TeleportState.Moving;
        // 移動開始スキルを再生.
        this.ownerBC.GoDirectSkill(this.startMoveSkillName, false, false);
        // フェードアウト処理.
        this.ownerBC.SetAlphaAnimation(0.0f, this.fadeOutTime, false);
        // フェードアウトの所要秒数分待機.
        yield return new WaitForSeconds(this.fadeOutTime);
        // 位置を変更.
        Vector3 telepos = this.GetTeleportPosition();
        // The position is set directly while the owner is faded out, between the fade-out wait and
        // the end skill.
        this.ownerBC.myTransform.position = telepos;
        // 移動終了スキルを再生.
        this.ownerBC.GoDirectSkill(this.endMoveSkillName, false, false);
        // テレポート所要時間分待機.
        yield return new WaitForSeconds(this.teleportTime);
        // フェードイン.
        this.ownerBC.SetAlphaAnimation(1.0f, this.fadeInTime, false);
        // fadeInWait counts from the start of the fade-in; with the defaults and fadeInWait 0, End
        // is reached after about 0.25 + 0.5 seconds plus a frame.
        yield return new WaitForSeconds(this.fadeInWait);

        // テレポート終了.
        this.EndTeleport();
    }
    /// <summary>
    /// Same sequence with a fixed destination: the owner stays invisible for fadeOutTime +
    /// teleportTime (0.75 s by default), then fades in right after the end skill, with no offset,
    /// scale or facing adjustment.
    /// </summary>
    public IEnumerator GoTeleport(Vector3  pos)
    {
        // オーナーが消滅していないか確認する.
        if (this.ownerBC == null)
        {
            yield break;
        }
        while (this.ownerBC.mySkillManager.IsHitStop())
        {
            yield return new WaitForEndOfFrame();
        }

        // テレポート準備.
        this.ReadyFotTeleport();

        // 移動状態に遷移.
        this.state = TeleportState.Moving;
        // 移動開始スキルを再生.
        this.ownerBC.GoDirectSkill(this.startMoveSkillName, false, false);
        // フェードアウト処理.
        this.ownerBC.SetAlphaAnimation(0.0f, this.fadeOutTime, false);
        // フェードアウトの所要秒数分待機.
        yield return new WaitForSeconds(this.fadeOutTime);
        // テレポートの直前にタイミングを遅らせるために.
        yield return new WaitForSeconds(this.teleportTime);
        // 位置を変更.
        Vector3 telepos = pos;
        this.ownerBC.myTransform.position = telepos;
        // 移動終了スキルを再生.
        this.ownerBC.GoDirectSkill(this.endMoveSkillName, false, false);

        // フェードイン.
        this.ownerBC.SetAlphaAnimation(1.0f, this.fadeInTime, false);
        yield return new WaitForSeconds(this.fadeInWait);

        // テレポート終了.
        this.EndTeleport();
    }
    //----------------------------------------------------------------------------
    // テレポート位置を取得する.
    private Vector3 GetTeleportPosition()
    {
        if (this.ownerBC == null)
        {
            return Vector3.zero;
        }

        Vector3 tpos = this.ownerBC.myTransform.position;
        // Starts from the owner's current position, so ToOffset, and ToPosition, which has no case
        // here, keep it and only get the offset below.
        switch (this.type)
        {
            // オフセットのみ.
            case TeleportType.ToOffset:
            {
                break;
            }
            // ターゲットへ.
            case TeleportType.ToTarget:
            {
                tpos = this.ownerBC.GetEnemyTargetPoint();
                // x is forced to 0, so only y and z follow the target point.
                tpos.x = 0.0f;
                break;
            }
            // ターゲットの近い弱点へ
            case TeleportType.ToTargetWeak:
            {
                // With no target, this case leaves tpos at the owner's position.
                if (this.targetBC != null)
                {
                    bool	bCheck = true;
                    GoeEnemyBattleController2 enemyBC = this.targetBC as GoeEnemyBattleController2;
                    if (enemyBC != null)
                    {
                        int enemyID = enemyBC.popEnemyID;
                        if (this.invalidWeakPointEnemyIDList.Contains(enemyID))
                        {
                            bCheck = false;
                        }
                    }

                    // The nearest weak point is looked up even for listed enemies; the flag only
                    // decides whether it is used.
                    BriterenAvatarWeakPoint wp = this.targetBC.myAvatar.GetNearWeakPoint( this.ownerBC.myTransform.position );
                    if (bCheck &&  wp != null)
                    {
                        tpos = wp.myTransform.position;
                    }
                    else
                    {
                        tpos = this.targetBC.myAvatar.GetTargetPoint();
                    }
                }
                break;
            }
        }

        // オフセットを加算
        Vector3 offpos = this.offsetPos;
        if (!this.ignoreScale)
        {
            // Example: offsetPos (1, 2, 3) at scale 2 becomes (1, 4, 6) before the facing flip.
            offpos.y *= this.ownerBC.myAvatar.GetScale();
            offpos.z *= this.ownerBC.myAvatar.GetScale();
        }

        // 左右の判定を行い、オフセットを調整する.
        if (!this.useAsGlobal)
        {
            // sp共通の場合は考慮しない.
            offpos.z *= (ownerBC.CheckRightDirection() ? 1 : -1);
        }

        // Example: a scaled z offset of 6 is added as -6 when the owner does not face right,
        // unless useAsGlobal is set.
        tpos += offpos;

        return tpos;
    }

}
