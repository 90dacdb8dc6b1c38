/*
 * Extended-skill background that is placed in world space near the battle instead of on the
 * camera, and whose fade drives the colour of a model body. Init computes a spawn position from
 * the princess height or the first-acting character's target, and from the camera screen collider
 * or that target's point. It then applies the stage and wave offset and reparents the object under
 * the battle objects node. DispOn and ContinueTime lengthen the requested time when the next
 * attacker's job is in the link list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NorvaLixMikuBG : NorvaLixUltimateBG
{
    private enum PositionHeightType
    {
        // 指定しない
        None,

        // プリンセスの高さ
        Princess,
        // 対象が下側なら、対象の対象の下ポイント - アイテム半径の高さ
        // No - プリンセス
        // Yes - 対象の下がプリンセスの高さより低ければ、その高さ。高ければ、下のプリンセスの高さ
        TargetPointBottomLowerPrincess,
    }

    private enum PositionWidthType
    {
        // 指定しない
        None,

        // カメラの画面中央
        CameraScreenCenter,
        // ターゲットポイントセンター
        TargetPointCenter,
    }

    /// <summary>
    /// ミクスキルの出現から終わりまでは、リンクキャラクターが正しければ、発動時間が延長されます。
    /// リンクのキャラクターではオン中は、ターゲットになるので、技が使われたときではなく、逃げ
    /// 時点で前のキャラクがリンクキャラならtrue
    /// </summary>
    public List<int> linkCharacterIds = new List<int>();

    /// <summary>
    /// リンクキャラだったら追加される時間
    /// </summary>
    public float linkAdditionalTime = 3.0f;
    
    public GoeAvatarBody modelBody;
    private Color nowColor;

    /// <summary>
    /// With TargetPointBottomLowerPrincess, a princess y of 2 and a target point at y 1 with radius
    /// 0.5 give y 0.5. A target at y 3 leaves y at 2.
    /// </summary>
    [SerializeField]
    private PositionHeightType positionHeightType = PositionHeightType.Princess;
    [SerializeField]
    private PositionWidthType positionWidthType = PositionWidthType.CameraScreenCenter;

    protected override void Awake()
    {
        base.Awake();
        // Starts as transparent white; UpdatePlaneAlpha changes only the alpha of this colour.
        nowColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        UpdatePlaneAlpha(0.0f);
    }

    /// <summary>
    /// Wave用の初期化処理
    /// </summary>
    /// <param name="battleCamera"></param>
    /// <param name="cameraTransform"></param>
    /// <param name="spawnPosition"></param>
    /// <param name="stageId"></param>
    /// <param name="waveId"></param>
    /// <param name="topBattleController">一番早い行動のキャラクター</param>
    public override void Init(Camera battleCamera, Transform cameraTransform, Vector3 spawnPosition, int stageId, int waveId, NorvaLixController2 topBattleController)
    {
        // Does not call the base Init, so the object is not parented to the camera and its local
        // rotation is not reset.
        targetCamera = battleCamera;

        // 配置位置
        Vector3 newPosition = spawnPosition;

        // 最初はカメラ開始位置(一緒にY座標も変わるため)
        newPosition.x = 0.0f;

        NorvaLixController2 targetController = null;
        if (topBattleController != null)
        {
            // The reference target is the enemy target of the first-acting character, looked up
            // through the skill pool manager.
            targetController = GoeSkillPoolManager.Instance.GetBattleController(topBattleController.GetEnemyTargetID());
        }

        // Yを求める
        if (positionHeightType == PositionHeightType.Princess)
        {
            // プリンセスの高さ
            newPosition.y = GetPrincessPositionY();
        }
        else if(positionHeightType == PositionHeightType.TargetPointBottomLowerPrincess)
        {
            // プリンセスの高さ
            newPosition.y = GetPrincessPositionY();
            if (targetController != null)
            {
                Vector3 point;
                float radius;
                targetController.GetTargetPointAndRadius(out point, out radius);
                if (point.y < newPosition.y)
                {   // 対象が下にいるので、対象の高さから、円の半径分、さげて配置
                    newPosition.y = point.y - radius;
                }
            }
        }

        // Xを求める
        if (positionWidthType == PositionWidthType.CameraScreenCenter)
        {
            GameObject cameraScreenObj = NorvaLixManager.Instance.GetCameraScreenObject();
            if (cameraScreenObj)
            {
                // This mode sets the z coordinate, taken from the centre of the camera screen
                // object's collider bounds; x stays 0.
                newPosition.z = cameraScreenObj.GetComponent<Collider>().bounds.center.z;
            }
        }
        else if(positionWidthType == PositionWidthType.TargetPointCenter)
        {
            if (targetController != null)
            {
                Vector3 point = targetController.GetTargetPoint();
                newPosition.z = point.z;
            }
        }

        // オフセット処理
        newPosition = OffsetPosition(newPosition, stageId, waveId);

        // The world position is set first; assigning the parent afterwards keeps that world
        // position.
        myTransform.position = newPosition;

        // 子供にする(シンプルに対応したいので)
        myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
    }

    private float GetPrincessPositionY()
    {
        // Falls back to 0 when the manager or the princess unit is absent.
        float result = 0.0f;
        if (NorvaLixManager.Instance != null)
        {
            if (NorvaLixManager.Instance.princessUnit != null)
            {
                result = NorvaLixManager.Instance.princessUnit.myTransform.position.y;
            }
        }

        return result;
    }


    /// <summary>
    /// ミクスキルの出現から終わりまでは、リンクキャラクターが正しければ、発動時間が延長されます。
    /// リンクのキャラクターではオン中は、ターゲットになるので、技が使われたときではなく、逃げ
    /// 時点で前のキャラクがリンクキャラならtrue
    /// </summary>
    /// <param name="time"></param>
    /// <param name="sm"></param>
    /// <returns></returns>
    private float CalcAdditionalTime(float time, BriterenSkillManager2 sm)
    {
        // Unity's object check also treats a destroyed skill manager or controller as absent, in
        // which case the time is returned unchanged.
        if (sm)
        {
            NorvaLixController2 battleController = sm.GetBattleController();
            if (battleController)
            {
                // 次に行動するキャラクター(待機中のキャラクター)
                NorvaLixController2 nextController = NorvaLixManager.Instance.GetNextAttackCharacter(battleController as BriterenPlayerBattleController2, true);
                if (nextController)
                {
                    // The waiting next attacker's job decides the bonus: 5 s with a matching job
                    // and a linkAdditionalTime of 3 becomes 8 s.
                    if (linkCharacterIds.Contains(nextController.charaJob))
                    {
                        time += linkAdditionalTime;
                    }
                }
            }
        }

        return time;
    }

    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        // 延長時間を使用して、設定時間を作る
        time = CalcAdditionalTime(time, sm);

        base.DispOn(time, sm, destroy);
    }

    public override void ContinueTime(float addTime, BriterenSkillManager2 sm)
    {
        // 延長時間を使用して、再設定時間を作る
        addTime = CalcAdditionalTime(addTime, sm);

        base.ContinueTime(addTime, sm);
    }

    protected override Color getNowPlaneColor()
    {
        return nowColor;
    }
    protected override void UpdatePlaneAlpha(float alpha)
    {
        if (modelBody != null)
        {
            // The fade alpha is applied to the model body's colour; without a model body, nothing
            // changes.
            nowColor.a = alpha;
            modelBody.SetColor(nowColor, true);
        }
    }
    /// <summary>
    /// Empty override, so this background is neither rescaled nor slid with the camera.
    /// </summary>
    protected override void updateBG()
    {
        
    }
}
