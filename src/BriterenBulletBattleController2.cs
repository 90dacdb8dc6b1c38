/*
 * Moves a bullet and decides what it hits. A bullet flies under physics until its first collision.
 * After SetLineMove, it is instead stepped forward by ray casts in FixedUpdate with its own
 * colliders off; on the way it collects coins and items and stops at the first solid collider. On
 * a first physical collision with piercing on, it attaches to a pierce node on the struck avatar,
 * turns its colliders off, and returns to the object pool after pierceDestroyTime. Start also puts
 * back the spawn-time dir mode one frame later and schedules destruction after ten seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenBulletBattleController2")]
public class BriterenBulletBattleController2 : NorvaLixController2 {
    float lineSpeed = 1f;	//現在の速度(バレットの弾の速さ)
    Vector3 homingStartPosition = Vector3.zero;
    Vector3 homingTargetPosition = Vector3.zero;

    /// <summary>
    /// Set on the first collision, so the pierce handling runs at most once per bullet.
    /// </summary>
    private bool pierceFlag;
    private Transform pierceTarget;
    private GameObject pierceTargetObject;
    public bool isPierce = true;
    public float pierceDestroyTime = 3f;

    public Collider[] bulletColliders;
    private bool isLineForce;
    private int lineLayerMask;

    protected override void Awake() {
        base.Awake();
        myUnitType = NorvaLix.UnitType.Bullet;
        nowMode = NorvaLix.CharaMode.Bullet;
    }

    protected override void Start() {
        base.Start();
        startBullet();
        // This ten-second lifetime cap is separate from the pooled removal started in
        // InternalDestroy.
        Destroy(gameObject, 10f);
    }

    protected override void Update() {
        base.Update();
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        if (isLineForce) {
            // The step defaults to the full lineSpeed and is shortened when a solid collider lies
            // within it.
            float distance = lineSpeed;

            // lineSpeed is the distance covered per physics step, so the ray spans exactly the
            // next move.
            RaycastHit[] hits =
                Physics.RaycastAll(myTransform.position, myTransform.forward,
                                   lineSpeed, lineLayerMask);
            if (0 < hits.Length) {
                if (1 < hits.Length) {
                    // RaycastAll returns hits in no set order. Sorting by distance handles the
                    // nearest hit first, so coins lying behind a wall are not reached once the
                    // loop breaks at the wall.
                    System.Array.Sort(hits, CompareHits);
                }
                foreach(RaycastHit hit in hits) {
                    NorvaLixController2 bc =
                        GetBattleController((hit.rigidbody != null ? hit.rigidbody.gameObject : hit.collider.gameObject).GetInstanceID());
                    // Coins and items are given the parent's controller as the hitter, and the ray
                    // carries on past them.
                    if (CheckAcquisitionObject(bc)) {
                        NorvaLixController2 pbc =
                            GetParentBattleController();
                        if (pbc != null) {
                            bc.HitBullet(pbc);
                        } else {
                            // 親が存在しない弾からのヒットは破棄。
                        }
                    } else if (!hit.collider.isTrigger) {
                        distance = hit.distance;
                        collisionStayCount++;
                        isLineForce = false;
                        break;
                    }
                }
            }
            myTransform.position += myTransform.forward * distance;
        }
    }

    public override void ResetData() {
        base.ResetData();
    }


    protected override void editorSetup() {
        base.editorSetup();
        bulletColliders = GetComponentsInChildren<Collider>();
    }

    protected override void getAssetBundleNames(
        ArrayList abnames) { 
        base.getAssetBundleNames(abnames);
    }

    /// <summary>
    /// speed is measured in units per FixedUpdate, not per second.
    /// </summary>
    public void SetLineMove(float speed) {
        isLineForce = true;
        lineSpeed = speed;
        // 衝突判定を止める

        if (myRigidbody != null) {
            // Velocities are cleared before the body is made kinematic, so it holds still while
            // code moves it.
            if (!myRigidbody.isKinematic) {
                myRigidbody.velocity = Vector3.zero;
                myRigidbody.angularVelocity = Vector3.zero;
            }
            myRigidbody.useGravity = false;
            myRigidbody.isKinematic = true;
        }
        // The bullet's own colliders are turned off because the ray casts in FixedUpdate now find
        // its hits.
        SetColliderEnabled(false);

        int mylayer = myGameObject.layer;
        // The ray mask is chosen from the bullet's own layer. Any layer not listed here uses the
        // last mask.
        if (mylayer == 31) {
            lineLayerMask = 1350582273;
        } else if (mylayer == 15) {
            lineLayerMask = 1350565889;
        } else if (mylayer == 30) {
            lineLayerMask = -1879048191;
        } else {
            lineLayerMask = -1073741823;
        }
    }
    protected override void OnCollisionEnter(Collision collision) {
        // When onceFlag is set, the method returns before anything else runs, including the base
        // handler.
        if (onceFlag) {
            return;
        }
        // Any collision ends ray-cast movement.
        isLineForce = false;
        base.OnCollisionEnter(collision);
        // 弾処理を変えるならここ。
        if (dirMode == NorvaLix.DirMode.MoveBullet) {
            SetDirMode(NorvaLix.DirMode.Free);
        }
        // This runs only on the first collision, and only when isPierce is on.
        if (isPierce && !pierceFlag) {
            pierceFlag = true;
            pierceTarget = null;
            pierceTargetObject = null;
            BriterenSkillManager2 skillManager =
                GoeSkillPoolManager.Instance.GetSkillManager(collision.gameObject.GetInstanceID());
            if (skillManager) {
                BriterenAvatar avatar = skillManager.myAvatar;
                if (avatar) {
                    // The struck avatar chooses the node from the bullet's current position.
                    // Parenting the bullet to that node makes it follow the node as the avatar
                    // moves. Without a node, the bullet is left unparented where it stopped.
                    pierceTarget = avatar.SearchPierceNode(myTransform.position);
                    pierceTargetObject = avatar.myGameObject;
                    if (pierceTarget) {
                        // 親を設定
                        myTransform.parent = pierceTarget;
                    }
                }
            }
            if (myRigidbody != null) {
                myRigidbody.isKinematic = true;
                myRigidbody.useGravity = false;
            }
            // 当たり判定を消す。
            if (bulletColliders != null) {
                foreach(Collider collider in bulletColliders) {
                    collider.enabled = false;
                }
            }
            // The bullet goes back to the pool after pierceDestroyTime seconds, which is 3 by
            // default.
            StartCoroutine(InternalDestroy(pierceDestroyTime));
        }
    }
    #region Suppor Function

    private void startBullet() {
        // dirモードが初期化の一暗黙的に上書きされる予防。
        StartCoroutine(revivalDirMode(GetDirMode()));
        SetDirMode(NorvaLix.DirMode.Free ,true);
        GoEnterSkill();
    }

    IEnumerator revivalDirMode(NorvaLix.DirMode dirMode) {
        yield return new WaitForEndOfFrame();
        SetDirMode(dirMode);
    }

    IEnumerator InternalDestroy(float delay) {
        yield return new WaitForSeconds(delay);
        BriterenObjectPoolManager.Instance.DestroyPooled(myGameObject);
    }

    private void SetColliderEnabled(bool sw) {
        if (bulletColliders != null) {
            foreach(Collider collider in bulletColliders) {
                if (collider) {
                    collider.enabled = sw;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the instance id has no skill manager or the manager has no controller.
    /// </summary>
    NorvaLixController2 GetBattleController(int instanceId) {
        BriterenSkillManager2 skillManager = 
            GoeSkillPoolManager.Instance.GetSkillManager(instanceId);
        if (skillManager == null) {
            return null;
        }
        NorvaLixController2 bc = skillManager.myBattleController;
        if (bc == null) {
            return null;
        }
        return bc;
    }

    bool CheckAcquisitionObject(NorvaLixController2 battleController) {
        if (battleController == null) {
            return false;
        }
        if (battleController.myUnitType == NorvaLix.UnitType.Coin ||
            battleController.myUnitType == NorvaLix.UnitType.Item) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sorts hits in ascending distance order for System.Array.Sort.
    /// </summary>
    public int CompareHits(RaycastHit x, RaycastHit y) {
        return x.distance.CompareTo(y.distance);
    }

    #endregion Support function
    // 貫通先取得
    public void SetPierceTarget(Transform target) {
        pierceTarget = target;
    }
    // 貫通先取得
    public Transform GetPierceTarget() {
        return pierceTarget;
    }
    // Homing Target
    public void SetHomingTarget(Vector3 startpos, Vector3 targetpos, int tarid) {
        // targetId comes from the base controller. The two positions are only stored here for
        // later reads.
        targetId = tarid;
        homingStartPosition = startpos;
        homingTargetPosition = targetpos;
    }

    // Homing Target
    public Vector3 GetHomingTargetPosition() {
        return homingTargetPosition;
    }

    // Homin start position
    public Vector3 GetHomingStartPosition() {
        return homingStartPosition;
    }

    public override void SetColliderHit(bool sw) {
        base.SetColliderHit(sw);
        // Null entries are skipped, and each collider is switched only when its state differs from
        // sw.
        if (bulletColliders != null && 0 < bulletColliders.Length) {
            foreach(Collider col in bulletColliders) {
                if (col != null) {
                    if (sw) {
                        if (!col.enabled) {
                            col.enabled = true;
                        }
                    } else {
                        if (col.enabled) {
                            col.enabled = false;
                        }
                    }
                }
            }
        }
    }
}
// EOF
