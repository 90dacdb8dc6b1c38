/*
 * Extended-skill background plane that fades in and out while keeping itself sized and placed
 * relative to the battle camera. DispOn and DispOff run the base timers, then start an alpha tween
 * on the plane. When bgAnime is set, they also start a stage ambient animation keyed by this
 * object's instance id. Each LateUpdate rescales the plane from the camera's orthographic size and
 * slides it along x as the camera moves forward in z, within plus or minus startPlaneX.
 */
using System;
using UnityEngine;

/// <summary>
/// ハガネのEXスキル用BG
/// 画面奥行き + に平面を表示し、カメラが移動しても画面に表示するように制御する
/// PlaneBackgroundPrefabの子供にして使用、表示制御は自力で行う
/// 呼び出し側は、NorvaLixCameraBG参照で実行でいいと思います
/// </summary>
public class NorvaLixHaganeBG : NorvaLixCameraBG
{
    /// <summary>
    /// Fade and stage-animation timing: one set is used for showing and one for hiding.
    /// </summary>
    [Serializable]
    public class ColorInfo
    {
        /// <summary>
        /// バトルキャラアニメーションが進行する前にアルファ変更する場合はこちらで指定
        /// </summary>
        public float bgAnimeDelayTime;
        /// <summary>
        /// アルファ変更時間
        /// </summary>
        public float planeAlphaTime = 1.0f;
        public iTween.EaseType planeAlphaEaseType = iTween.EaseType.linear;
        /// <summary>
        /// アニメーション時間
        /// </summary>
        public float bgAnimeTime = 1.0f;
        public iTween.EaseType bgAnimeEaseType = iTween.EaseType.linear;
    }

    public Renderer planeRenderer;
    public Color bgColor = Color.white;

    public float scalingRatio = 1.0f;
    public float scalingBaseCameraSize = 20.0f;
    public float slidePlaneXSize = 1.0f;         // 1mで、1m移動するのか

    public bool bgAnime = true;                                 // Goe個別処理

    [NonSerialized]
    private float startZ;
    
    // 座標
    public float startPlaneX;
    
    // 座標ーズ
    private float nowPosX;
    private Vector3 nowScl = Vector3.one;

    public ColorInfo dispOnInfo;
    public ColorInfo dispOffInfo;

    private void OnValidate()
    {
        // Keeps the base size between 1 and 1000, so the division in updateBG never divides by
        // zero.
        scalingBaseCameraSize = Mathf.Clamp(scalingBaseCameraSize, 1, 1000);
    }
    protected override void Awake()
    {
        base.Awake();
        // Cached so that updateBG can skip transform writes while the scale and x position are
        // unchanged.
        nowScl = myTransform.localScale;
        nowPosX = myTransform.position.x;

        // 開始時は、アルファが０
        if (planeRenderer != null)
        {
            // Starts hidden and fully transparent, so the first DispOn fades in from alpha 0.
            planeRenderer.enabled = false;
            var col = planeRenderer.materials[0].color;
            col.a = 0.0f;
            planeRenderer.materials[0].color = col;
        }
    }

    private void LateUpdate()
    {
        // Runs after all Update calls, so the camera's size and position for this frame are
        // already final.
        updateBG();
    }
    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        base.DispOn(time, sm, destroy);
        setBgColor(true,dispOnInfo);
    }
    public override void DispOff(bool destroy)
    {
        base.DispOff(destroy);
        setBgColor(false, dispOffInfo);
    }

    /// <summary>
    /// カメラの情報から平面の拡大縮小＆位置調整を実行
    /// </summary>
    private void updateBG()
    {
        // parent is child camera object
        if (targetCamera == null)
        {
            return;
        }
        if (targetCameraTransform == null)
        {
            targetCameraTransform = targetCamera.transform;
            // The first frame with a camera latches the camera's z as the reference point for the
            // slide.
            startZ = targetCameraTransform.position.z;
        }

        // 座標ーズ値から、ズーム値を求める
        float nowSize = targetCamera.orthographicSize;
        float rate = nowSize / scalingBaseCameraSize;
        rate = rate - 1;
        float nowRate = rate * scalingRatio;
        nowRate = 1.0f + nowRate;

        // scl
        if (!Mathf.Approximately(nowScl.x, nowRate))
        {
            Vector3 nextScl = Vector3.one * nowRate;
            myTransform.localScale = nextScl;
            nowScl = nextScl;
        }

        // カメラーの移動量を求めて、スライド量を求める
        float nowMoveZ = Mathf.Clamp(targetCameraTransform.position.z - startZ, 0.0f, 200.0f);
        // 移動はスピードに変える必要がある
        float w = startPlaneX - (nowMoveZ * slidePlaneXSize);

        // Forward camera travel, clamped to 0–200, is subtracted from startPlaneX, and the result
        // is clamped to plus or minus startPlaneX. With startPlaneX 10 and slide 1, travel of 5
        // gives 5, and travel of 30 gives -20, clamped to -10.
        w = Mathf.Clamp(w, -startPlaneX, startPlaneX);        // 絶対値がstartPlaneX以下になるように制御
        
        // 移動量が多いと処理上の問題が起きるので、移動が無いときはtransformの位置を変更しない
        if (!Mathf.Approximately(nowPosX, w))
        {
            Vector3 nextPos = myTransform.localPosition;
            nextPos.x = w;
            myTransform.localPosition = nextPos;
            nowPosX = w;
        }
    }

    private void setBgColor(bool sw, ColorInfo colInfo)
    {
        // Cancels an unfinished fade, so a quick DispOn and DispOff pair does not leave two tweens
        // racing.
        iTween.StopByName(gameObject, "PlaneAlpha");

        if (planeRenderer != null)
        {
            float nextAlpha = sw ? 1.0f : 0.0f;
            // Fade times under 0.01 s apply the target alpha at once. Otherwise the tween starts
            // from the material's current alpha, so a reversed fade continues smoothly.
            if (colInfo.planeAlphaTime < 0.01f)
            {
                UpdatePlaneAlpha(nextAlpha);
            }
            else
            {
                // The onupdate key targets the private updatePlaneAlpha by name.
                iTween.ValueTo(gameObject, iTween.Hash("name", "PlaneAlpha", "from", planeRenderer.materials[0].color.a, "to", nextAlpha, "time", colInfo.planeAlphaTime,
                "easetype", colInfo.planeAlphaEaseType, "onupdate", "updatePlaneAlpha"));
            }
        }

        if (bgAnime)
        {
            BriterenWaveStage wScr = NorvaLixManager.Instance.GetWaveStageScr();
            if (wScr != null)
            {
                if (sw)
                {
                    // The instance id pairs this start with the matching EndBgValueAnimation call
                    // in the hide branch.
                    wScr.StartBgValueAnimation(this.GetInstanceID(), GoeAvatarManager.BgShaderType.Ambient, 1.0f, colInfo.bgAnimeTime, bgColor, colInfo.bgAnimeDelayTime, colInfo.bgAnimeEaseType);
                }
                else
                {
                    wScr.EndBgValueAnimation(this.GetInstanceID(), colInfo.bgAnimeTime, colInfo.bgAnimeDelayTime, colInfo.bgAnimeEaseType);
                }
            }
        }
    }
    private void updatePlaneAlpha(float value)
    {
        UpdatePlaneAlpha(value);
    }
    public void UpdatePlaneAlpha(float alpha)
    {
        if (planeRenderer != null)
        {
            // Below 0.01, the renderer is switched off instead of drawing a near-invisible plane;
            // the material alpha is left as it is.
            if (alpha < 0.01f)
            {
                if (planeRenderer.enabled)
                {
                    planeRenderer.enabled = false;
                }
            }
            else
            {
                if (!planeRenderer.enabled)
                {
                    planeRenderer.enabled = true;
                }
                // Alpha is written only when the shader has a _Color property.
                if (planeRenderer.materials[0].HasProperty("_Color"))
                {
                    var col = planeRenderer.materials[0].color;
                    col.a = alpha;
                    planeRenderer.materials[0].color = col;
                }
            }
        }
    }
}
