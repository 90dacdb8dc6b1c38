/*
 * Spawns a pooled projectile, chosen from a list of asset names, at this element's offset from the
 * skill manager. It copies the parent's attack stats and scale onto the projectile and, if it is a
 * bullet controller, sets its homing target to the enemy target point or a point straight ahead.
 * spawnMode picks the asset on each run, using spawnIndex kept across runs, and GetAssetBundles
 * registers every listed name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキルSpawnElement(ターゲットに向けて弾を発射できるようにするタイプ)
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillTargetHomingSpawnElement2")]
public class BriterenSkillTargetHomingSpawnElement2 : BriterenSkillBaseElement2
{
  /// <summary>
  /// Loop wraps the index back to 0, Clamp stays on the last name, and Random picks any index on
  /// each run.
  /// </summary>
  public enum SpawnMode
  {
    Loop,
    Clamp,
    Random,
  }

  /// <summary>名前が入る</summary>
  public string[] spawnAssetNames;

  /// <summary>スポーンモード</summary>
  public SpawnMode spawnMode = SpawnMode.Loop;

  public bool copyAtkPower = true;

  public float rotationRandomAngle;

  /// <summary>敵がいなければ正面に飛ばす時の距離</summary>
  public float emptyTargetForwardLength = 20f;

  /// <summary>壁と発射物の衝突を回避する</summary>
  public bool throughWallWithoutBullet;

  private BriterenPilotPlayerBattleController2 pilotbc;

  /// <summary>
  /// Starts at -1 so that the first Loop or Clamp run steps to index 0.
  /// </summary>
  private int spawnIndex = -1;


  #region implemeted BaseElement

  /// <summary>
  /// アセットバンドルが必要なら、名前を登録
  /// 要素のSetupで呼ばれる
  /// </summary>
  public override void GetAssetBundles (ArrayList abnames)
  {
    if (spawnAssetNames != null)
    {
      foreach (string name in spawnAssetNames)
      {
        abnames.Add (name);
      }
    }
  }

  /// <summary>
  /// Draws a 7-unit red ray along this element's local forward in the editor to show the spawn
  /// direction.
  /// </summary>
  void OnDrawGizmos ()
  {
    Gizmos.color = Color.red;
		
    Vector3 targetPos = Vector3.forward * 7;
		
    Gizmos.matrix = Matrix4x4.TRS (this.transform.position, this.transform.rotation, this.transform.localScale);
    Gizmos.DrawRay (Vector3.zero, targetPos);
    Gizmos.matrix = Matrix4x4.identity;
  }
	
  /// <summary>
  /// セットアップ要素
  /// </summary>
  public override void SetupElement ()
  {
  }
  /// <summary>
  /// 要素の実行
  /// </summary>
  public override void RunElement ()
  {
    //リカバリーフラグが立っていたら抜ける
    if (recoveryFlag) return;

    //ない場合はスキップ
    if (spawnAssetNames.Length == 0)
    {
      return;
    }

    //一回目だけ動作
    if (onceFlag)
    {
      return;
    }
    if (parentBattleController == null)
    {
      return;
    }

    switch (spawnMode)
    {
      case SpawnMode.Loop:
        spawnIndex++;
        if (spawnIndex >= spawnAssetNames.Length)
        {
          spawnIndex = 0;
        }
        break;

      case SpawnMode.Clamp:
        spawnIndex++;
        if (spawnIndex >= spawnAssetNames.Length)
        {
          spawnIndex = spawnAssetNames.Length - 1;
        }
        break;

      case SpawnMode.Random:
        spawnIndex = Random.Range (0, spawnAssetNames.Length);
        break;
    }

    string assetname = spawnAssetNames [spawnIndex];
    if (rotationRandomAngle < 0)
    {
      // The spread is symmetric, so only its size matters; the field itself is rewritten as
      // positive.
      rotationRandomAngle = -rotationRandomAngle;
    }

    Vector3 pos = myTransform.position;
    Quaternion rot = myTransform.rotation;

    //回転
    rot = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;

    //位置
    Vector3 localpos = parentSkillManagerScr.myTransform.TransformDirection (myTransform.localPosition);
    // The element's local offset is rotated into the manager's frame and then scaled per axis by
    // the skill's local scale.
    localpos.Scale (parentSkill.myTransform.localScale);
    pos = parentSkillManagerScr.myTransform.position + localpos;

    //ずらす
    if (rotationRandomAngle != 0)
    {
      // Tilts the shot about its local x axis by a random angle within plus or minus
      // rotationRandomAngle.
      Quaternion addxrot = Quaternion.AngleAxis (Random.Range (-rotationRandomAngle, rotationRandomAngle), Vector3.right);
      rot = rot * addxrot;
    }

    // スケール
    float scale = 1.0f;
    scale = parentSkillManagerScr.GetSkillScale();


    GameObject obj = BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, assetname) as GameObject;
    GameObject bc  = BriterenObjectPoolManager.Instance.CreatePooled (myGameObject, obj, pos, rot);

    if (bc)
    {
      NorvaLixController2 con = bc.GetComponent<NorvaLixController2> ();
      con.GetSkillManager ().SetTopOwnerID(GetTopOwnerID());
      con.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

      // Layerはスキルのデフォルトの物を使用
      bc.layer = parentSkillManagerScr.myGameObject.layer;
      if (this.throughWallWithoutBullet && bc.layer == 31)
      {
        bc.layer = 15;
      }

      // dedicated scale setter for objects with bullet paterns:
      con.myTransform.localScale = new Vector3 (scale,scale,scale);

      con.GetSkillManager().SetSkillScale(scale);

      if (this.parentBattleController)
      {
        if (copyAtkPower)
        {
          con.atkPower = parentBattleController.GetAtkPower ();
        }
        con.hitRituPower = parentBattleController.GetAtkHitPower ();

        con.SetParentBattleController (parentBattleController);
        con.attributeType = parentBattleController.GetAtkAttribute ();
      }

      int eneid = parentBattleController.GetEnemyTargetID ();
      Vector3 forward = Vector3.forward;
      // if player stands at +Z side then its side is -Z
      if (parentBattleController.myTransform.forward.z < 0.0f)
      {
        forward = Vector3.back;
      }
      // With no target, the aim point lies emptyTargetForwardLength units ahead along world +Z or
      // -Z to match the controller's facing, for example 20 units toward -Z when it faces back.
      forward *= this.emptyTargetForwardLength;
      Vector3 etarget = parentBattleController.myTransform.position + forward;

      if (eneid != 0)
      {
        NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController (eneid);
        if (tbc)
        {
          etarget = tbc.GetTargetPoint ();
        }
      }
      // x is zeroed, so the homing target lies in the x = 0 plane whichever point was chosen.
      etarget.x = 0;

      BriterenBulletBattleController2 bullet = con as BriterenBulletBattleController2;
      if (bullet)
      {
        // eneid may be 0 here, in which case the forward point is the target.
        bullet.SetHomingTarget (parentBattleController.myTransform.position, etarget, eneid);
      }
    }
  }

  #endregion

}
