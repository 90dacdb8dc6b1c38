/*
 * Moves a planet bullet that fires an attack skill whenever anything is near and slows while it
 * overlaps certain enemies. Every updateMove first tries the attack skill, throttled by
 * skillIntervalTime, then switches between normal and slowed speed before the base movement runs.
 * Update reapplies planetAttribute every frame and pauses the child rotator during hit stop.
 */
using UnityEngine;
using System.Collections;

public class BriterenPlanetBulletBattleController : GoeExBulletBattleController
{
    [HeaderAttribute("惑星専用設定")]

    [SerializeField]
    private float hitScale = 3f;

    [SerializeField]
    private string moveAttackSKillName = string.Empty;

    [SerializeField]
    private string hardHitSkillName = string.Empty;

    [SerializeField]
    private float hardHitInterval = 1f;

    [SerializeField]
    private float slowRate = 0.5f;

    [SerializeField]
    private float skillIntervalTime = 0.5f;

    [SerializeField]
    private int maxAttackCount = 10;

    public NorvaLix.AttributeType planetAttribute = NorvaLix.AttributeType.None;

    public bool isSmall = false;


    private float lastHardHitTime = 0;

    private float tempSpeed = 0;

    private bool isSlow = false;

    private bool doneFinalSkill = false;

    [SerializeField]
    private bool hitGimmick = false;

    private float lastDoneTime = 0.0f;

    private int attackCount = 0;

    [System.NonSerialized]
    private NorvaLixObjectRotator rotator;

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        abnames.Add(moveAttackSKillName);
        abnames.Add(hardHitSkillName);
    }

    protected override void Start()
    {
        base.Start();
        this.rotator = GetComponentInChildren<NorvaLixObjectRotator>();
    }

    protected override void Update()
    {
        base.Update();
        SetAttribute(planetAttribute);

        if (rotator == null) {
            return;
        }

        // The rotator stops during either hit stop and restarts once both have ended.
        if (mySkillManager.IsHomuraHitStop() || mySkillManager.IsHitStop()) {
            rotator.StopRotate();
        } else {
            if (!rotator.IsRotate()) {
                rotator.StartRotate();
            }
        }
    }

    protected override void updateMove()
    {
        GoMoveAttackSkill();

        // tempSpeed saves the normal speed on entering the slow state; moveSpeed 10 with slowRate
        // 0.5 becomes 5, then goes back to 10 once no hard enemy overlaps.
        if (isSlow) {
            if (!IsHitHardEnemy()) {
                isSlow = false;

                moveSpeed = tempSpeed;
            }
        } else {
            if (IsHitHardEnemy()) {
                isSlow = true;
                tempSpeed = moveSpeed;
                moveSpeed = moveSpeed * slowRate;
            }
        }

        base.updateMove();
    }

    private void GoMoveAttackSkill()
    {
        if (doneFinalSkill) {
            return;
        }

        // At most one attack per skillIntervalTime, measured from the last time the skill fired.
        if (Time.time <= lastDoneTime + skillIntervalTime) {
            return;
        }

        int layerMask = GetHitLayerMask(false, true, hitGimmick, true);
        // Uses the same layer mask and radius as IsHitHardEnemy, but centered on the real position
        // without zeroing x.
        Collider[] cols = Physics.OverlapSphere(myTransform.position, hitScale, layerMask);
        if (cols.Length <= 0) {
            return;
        }

        goSkill(moveAttackSKillName, false, false);
        ++attackCount;

        lastDoneTime = Time.time;
    }

    private bool IsHitHardEnemy()
    {
        int layerMask = GetHitLayerMask(false, true, hitGimmick, true);
        Vector3 position = myTransform.position;
        // The sphere is centered at x = 0, matching a play area laid out on the Y-Z plane.
        position.x = 0;
        Collider[] cols = Physics.OverlapSphere(position, hitScale, layerMask);
        if (cols.Length <= 0) {
            return false;
        }

        for (int count = 0; count < cols.Length; ++count) {
            if (cols[count] == null) {
                continue;
            }

            NorvaLixController2 battleController = null;
            // Searches upward from the collider's object for the nearest NorvaLixController2,
            // stopping at the first object that has no parent.
            for (Transform obj = cols[count].gameObject.transform; obj.parent != null; obj = obj.parent) {
                battleController = obj.GetComponent<NorvaLixController2>();
                if (battleController != null) {
                    break;
                }
            }

            if (battleController == null) {
                continue;
            }

            // Either a stunResistNo of 7 or the Undead feature counts as a hard enemy; the first
            // match ends the scan.
            if (battleController.stunResistNo == 7) {
                return true;
            }

            if (battleController.CheckFeature(NorvaLix.UnitFeature.Undead)) {
                return true;
            }
        }

        return false;
    }
}
