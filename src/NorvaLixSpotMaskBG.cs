/*
 * Extends the skill background with a spotlight mask whose centre follows a node on the linked
 * character's avatar. Each updateBG turns that node's screen position into the background plane's
 * texture space and passes it, with the mask scale, rotation and move values, to the plane's
 * shader. DispOn starts the mask-out animation and DispOff the mask-in animation, each after a
 * delay that ignores hit-stop frames. maskDispFlag makes a repeated call in the same direction do
 * nothing. Pausing nearly freezes the mask animations.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 差し込みカットインスキル用背景
/// </summary>
[ExecuteInEditMode]
public class NorvaLixSpotMaskBG : NorvaLixUltimateBG
{
    /// <summary>リンクする本体のノード名</summary>
    [Header("リンクする本体のノード名")]
    public string bodyLinkNode;

    /// <summary>マスクアニメーションコンポーネント</summary>
    [Header("マスクアニメーション設定")]
    public Animation myAnimation;
    /// <summary>マスクアウトアニメーション名</summary>
    public string maskOutAnimationName;
    /// <summary>マスクアウト開始待機時間</summary>
    public float maskOutDelayTime;
    /// <summary>マスクインアニメーション名</summary>
    public string maskInAnimationName;
    /// <summary>マスクインアニメーション開始待機時間</summary>
    public float maskInDelayTime;

    /// <summary>マスク移動距離</summary>
    public float maskMove;
    /// <summary>マスク拡大率</summary>
    public float maskScale;
    /// <summary>マスク回転量</summary>
    public float maskRotation;
    /// <summary>マスク移動を使うかどうか</summary>
    public bool useMaskMove = true;

    /// <summary>マスクイン・アウト演出用コルーチン</summary>
    private Coroutine maskCoroutine = null;
    /// <summary>
    /// True between DispOn and DispOff; a call that finds the state already set returns before the
    /// base class or the coroutine is touched.
    /// </summary>
    private bool maskDispFlag = false;


    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // エディタでいじった値が残ったままなので初期化しておく
        maskMove = 0.0f;
        maskScale = 0.0f;
        maskRotation = 0.0f;
    }


    /// <summary>
    /// Update
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }


    /// <summary>
    /// LateUpdate
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }


    /// <summary>
    /// 表示ON
    /// </summary>
    /// <param name="time">時間</param>
    /// <param name="sm">スキルマネージャ</param>
    /// <param name="destroy">背景破棄</param>
    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        if (maskDispFlag == true)
        {
            // すでにON演出中なので何もしない
            return;
        }

        maskDispFlag = true;

        base.DispOn(time, sm, destroy);

        // マスクが開く演出をする
        if (maskCoroutine != null)
        {
            // Stops a coroutine that is still waiting, so a close started just before this open
            // cannot play its animation afterwards.
            StopCoroutine(maskCoroutine);
        }
        maskCoroutine = StartCoroutine(StartSpotMaskBg(maskOutAnimationName, maskOutDelayTime));

    }// DispOn()


    /// <summary>
    /// 表示OFF
    /// </summary>
    /// <param name="destroy">背景破棄</param>
    public override void DispOff(bool destroy)
    {
        if (maskDispFlag == false)
        {
            // すでにOFF演出中なので何もしない
            return;
        }

        maskDispFlag = false;

        base.DispOff(destroy);

        // マスクが閉じる演出をする
        if (maskCoroutine != null)
        {
            // As in DispOn, a waiting open cannot start its animation after this close.
            StopCoroutine(maskCoroutine);
        }
        maskCoroutine = StartCoroutine(StartSpotMaskBg(maskInAnimationName, maskInDelayTime));

    }// DispOff()


    /// <summary>
    /// BG更新
    /// </summary>
    protected override void updateBG()
    {
        base.updateBG();

        // Computed each frame before the shader values are written.
        Vector4 linkPoint = GetLinkNodeViewportPosition();

        if (planeRenderer != null)
        {
            planeRenderer.material.SetVector("_MaskTexTarget", linkPoint);
        }

        UpdateMaskShader();

    }// updateBG()


    /// <summary>
    /// ポーズ状態変更
    /// </summary>
    protected override void ChangePause()
    {
        base.ChangePause();

        // アニメーションスピードを弄る
        if (myAnimation)
        {
            foreach (AnimationState anime in myAnimation)
            {
                if (pause)
                {
                    // A tiny speed is used instead of 0; resuming sets every state back to speed
                    // 1.
                    anime.speed = 0.0001f;
                }
                else
                {
                    anime.speed = 1.0f;
                }
            }
        }

    }// ChangePause()


    /// <summary>
    /// スポットマスクBG
    /// </summary>
    /// <param name="animeName"></param>
    /// <param name="delayTime"></param>
    /// <returns></returns>
    private IEnumerator StartSpotMaskBg(string animeName, float delayTime)
    {
        while (delayTime > 0.0f)
        {
            yield return null;

            // Hit-stop frames are waited out without counting, so the delay is measured in time
            // outside hit stop; with no linked skill manager, every frame counts.
            if (linkSkillManager != null && linkSkillManager.IsHitStop() == true)
            {
                // ヒットストップ中は待機時間のカウントを止める
            }
            else
            {
                delayTime -= Time.deltaTime;
            }
        }

        StartMaskAnimation(animeName);
    }


    public void StartMaskAnimation(string aname)
    {
        if (myAnimation && !string.IsNullOrEmpty(aname))
        {
            myAnimation.Play(aname);
        }
    }


    /// <summary>
    /// リンクノードの位置を取得
    /// </summary>
    /// <returns></returns>
    private Vector4 GetLinkNodeViewportPosition()
    {
        Vector4 point = Vector4.zero;

        if (linkBattleController != null)
        {
            BriterenAvatar ava = linkBattleController.GetAvatar();

            // Falls back to the avatar's target transform when bodyLinkNode is not found.
            Transform node = ava.GetNode(bodyLinkNode);
            if (node == null)
            {
                node = ava.GetTargetTransform();
            }

            Vector3 pos = node.position;

            Goe2DCameraController ccon = NorvaLixManager.Instance.GetCameraScr();
            Camera camera = ccon.GetCamera();

            // Viewport coordinates run 0..1, with (0.5, 0.5) at the screen centre.
            point = camera.WorldToViewportPoint(pos);

            Vector3 planeScale = planeRenderer.transform.localScale;
            Vector3 myScale = myTransform.localScale;
            // scaleX is the plane's world height (its own and this transform's Y scale) over the
            // target camera's full view height, i.e. the share of the screen height the plane
            // covers; dividing by it turns an offset from the screen centre into an offset on the
            // plane.
            float scaleX = (planeScale.y * myScale.y) * 0.5f / targetCamera.orthographicSize;
            float scaleY = camera.aspect;
            float ratio = planeScale.x / planeScale.y;

            Vector4 half = new Vector4(0.5f, 0.5f, 0.0f, 0.0f);

            Vector4 rate = point - half;
            rate = rate / scaleX;
            // Horizontal offsets are multiplied by the screen aspect over the plane's
            // width-to-height ratio, so both axes use the plane's own proportions.
            float div = (scaleY / ratio);
            rate.x *= div;
            rate = rate + half;

            // The background's own screen offset, with x corrected the same way, is subtracted so
            // the point stays right when the background is off centre; e.g. node and background
            // both at the screen centre give (0.5, 0.5).
            Vector4 bg = camera.WorldToViewportPoint(myTransform.position);
            bg = bg - half;
            bg.x *= div;
            rate = rate - bg;
            point = rate;

            // Clamped, so a node outside the plane pins the mask centre to its edge.
            point.x = Mathf.Clamp01(point.x);
            point.y = Mathf.Clamp01(point.y);
        }

        return point;
    }


    /// <summary>
    /// シェーダ更新
    /// </summary>
    private void UpdateMaskShader()
    {
        if (planeRenderer)
        {
            // Outside play mode sharedMaterial is written, so editing in the editor creates no
            // material instance; this changes the material that every user of it shares.
            if (!Application.isPlaying)
            {
                planeRenderer.sharedMaterial.SetFloat("_MaskTexScale", maskScale);
                // The inspector value is in degrees; the shader gets radians.
                planeRenderer.sharedMaterial.SetFloat("_MaskTexRotation", Mathf.Deg2Rad * maskRotation);
                planeRenderer.sharedMaterial.SetFloat("_MaskTexMove", maskMove);
            }
            else
            {
                planeRenderer.material.SetFloat("_MaskTexScale", maskScale);
                planeRenderer.material.SetFloat("_MaskTexRotation", Mathf.Deg2Rad * maskRotation);
                // In play mode the move value is sent only when useMaskMove is set; otherwise the
                // shader keeps its own value.
                if (useMaskMove)
                {
                    planeRenderer.material.SetFloat("_MaskTexMove", maskMove);
                }
            }
        }

    }// UpdateMaskShader()



}// NorvaLixSpotMaskBG
