/*
 * Stage coin that is collected once, either when something enters its trigger or when a bullet or
 * manual hit reaches it. Hits whose top controller is a Supporter are ignored. Collecting hides
 * the renderers, disables the collider and plays the dead skill. For TypeA, TypeB and Tiara coins
 * it also reports the coin's wave, index and position to NorvaLixManager.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenCoinBattleController2")]
public class BriterenCoinBattleController2 : NorvaLixController2 {
    public NorvaLix.StageCoin coinType;
    public int coinIndex;

    // 所属するWAVE
    public int waveIndex {
        // Set from outside, and passed to the manager when the coin is collected.
        get; set;
    }

    /// <summary>
    /// Once true, every later trigger or hit is ignored, so a coin is collected and reported at
    /// most once.
    /// </summary>
    private bool isHit;

    protected override void Awake() {
        base.Awake();
        // 強制暫定でfalseします。
        isSpeedLimit = false;
    }

    void OnTriggerEnter(Collider col) {
        // 処理を分ける。
        if (!isHit) {
            if (!CheckGetCoin()) {
                return;
            }
            // Only colliders with an attached Rigidbody are checked for a supporter; any other
            // collider collects the coin directly.
            if (col.attachedRigidbody) {
                BriterenSkillManager2 skillManager =
                    GoeSkillPoolManager.Instance.GetSkillManager(col.attachedRigidbody.gameObject.GetInstanceID());
                NorvaLixController2 cbc = skillManager.GetBattleController();
                if (cbc) {
                    if (CheckSaporterTrigger(cbc)) {
                        return;
                    }
                }
            }
            // コインが取得される際に、
            // ヒットフラグを立てて、コイン消滅スキルを起動させる。
            isHit = true;
            getCoin();
        }
    }

    public override void HitBullet (NorvaLixController2 pbc)
    {
        // 処理を分ける。
        if (!isHit) {
            if (!CheckGetCoin()) {
                return;
            }
            if (pbc) {
                if (CheckSaporterTrigger(pbc)) {
                    return;
                }
            }
            // コインが取得される際に、
            // ヒットフラグを立てて、コイン消滅スキルを起動させる。
            isHit = true;
            getCoin();
        }
    }

    public override void HitManual (NorvaLixController2 pbc) {
        // Manual hits follow the same rules as bullet hits.
        HitBullet(pbc);
    }

    public bool IsHit()
    {
        return isHit;
    }

    #region Support Function
    protected override void editorSetup() {
        base.editorSetup();
    }
    #endregion Support Function

    #region Get Support Function

    // コインが取得できるか。
    bool CheckGetCoin()
    {
        return true;
    }

    // 実際に取得する処理
    private void getCoin() {
        if (myRenderers != null) {
            foreach (Renderer renderer in myRenderers) {
                renderer.enabled = false;
            }
        }
        // Only the first Collider found on this GameObject is disabled.
        if (GetComponent<Collider>()) {
            GetComponent<Collider>().enabled = false;
        }
        GoDeadSkill();
        // Other coin types are still hidden and still play the dead skill, but they are not
        // reported.
        switch (coinType) {
            case NorvaLix.StageCoin.TypeA:
            case NorvaLix.StageCoin.TypeB:
            case NorvaLix.StageCoin.Tiara:
                NorvaLixManager.Instance.NotifyStageCoin(coinType,
                                                          waveIndex,
                                                          coinIndex,
                                                          myTransform.position);
                break;
        }
    }

    private bool CheckSaporterTrigger(NorvaLixController2 bc) {
        // The check uses the top of the controller chain, so a bullet or child belonging to a
        // supporter is also rejected.
        NorvaLixController2 topBC = bc.GetTopBattleController();
        if (topBC.myUnitType == NorvaLix.UnitType.Supporter) {
          return true;
        }
        return false;
    }
    #endregion Get Support Function
}
// EOF
