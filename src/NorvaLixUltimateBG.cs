/*
 * Drives a camera background plane for skills. Each LateUpdate it rescales the plane with the
 * target camera's orthographic size and slides it sideways as the camera moves forward in Z.
 * DispOn, DispOff and ContinueTime fade the plane's alpha with a named iTween and ask the wave
 * stage to fade or tint the stage background, keyed by this object's instance ID. They also switch
 * background and camera particles and fade characters, using the timings in dispOnInfo or
 * dispOffInfo. The character targeted by the linked battle controller, read in DispOn, is left out
 * of the character fade.
 */
using UnityEngine;

/// <summary>
/// スキル用カメラ背景
/// </summary>
public class NorvaLixUltimateBG : NorvaLixCameraBG {

    /// <summary>背景の大きさ</summary>
    public float scalingRatio = 1.0f;
    /// <summary>背景の大きさを変える基準のカメラの大きさ</summary>
    public float scalingBaseCameraSize = 20.0f;
    /// <summary>背景用カメラに映る板ポリ絵</summary>
    public Renderer planeRenderer;
    /// <summary>プレイン初期横位置</summary>
    public float startPlaneX;
    /// <summary>背景画像スライド量</summary>
    public float slidePlaneXSize = 1.0f;
    /// <summary>BGをフェードさせる</summary>
    public bool bgFade = true;
    /// <summary>BGの色をアニメさせる</summary>
    public bool bgColorAnime = false;
    /// <summary>BG色</summary>
    public Color bgColor = Color.white;
    /// <summary>カメラパーティクルを消す</summary>
    [SerializeField]
    protected bool disableCameraParticle = false;

    /// <summary>キャラクターフェードモード</summary>
    public CharacterFadeMode characterFadeMode = CharacterFadeMode.None;
    /// <summary>キャラクターフェードプレイヤー</summary>
    public bool characterFadePlayer = false;
    /// <summary>キャラクターフェード敵</summary>
    public bool characterFadeEnemy = false;

    // キャラクターフェード除外ＩＤ
    private int fadeTargetCharacterId;

    /// <summary>表示ON時フェードタイミング</summary>
    public FadeInfo dispOnInfo;
    /// <summary>表示OFF時フェードタイミング</summary>
    public FadeInfo dispOffInfo;


    /// <summary>今フレームの大きさ</summary>
    protected Vector3 nowScl = Vector3.one;
    /// <summary>今フレームのX位置</summary>
    protected float nowPosX = 0.0f;
    /// <summary>初期Z位置</summary>
    [System.NonSerialized]
    protected float startZ = 0.0f;


    /// <summary>
    /// インスペクターで検証
    /// </summary>
    protected virtual void OnValidate()
    {
        // Keeps the base size between 1 and 1000 in the inspector, so the division in updateBG has
        // a nonzero divisor.
        scalingBaseCameraSize = Mathf.Clamp(scalingBaseCameraSize, 1.0f, 1000.0f);
    }


    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        nowScl = myTransform.localScale;   // あんまり意味ないけど
        nowPosX = myTransform.position.x;  // あんまり意味ないけど

        // The plane starts hidden and fully transparent, so the first DispOn fades it in from 0.
        if (planeRenderer != null)
        {
            planeRenderer.enabled = false;
            if (planeRenderer.materials[0].HasProperty("_Color") == true)
            {
                Color col = planeRenderer.materials[0].color;
                col.a = 0.0f;
                planeRenderer.materials[0].color = col;
            }
        }
    }


    /// <summary>
    /// LateUpdate
    /// </summary>
    protected virtual void LateUpdate()
    {
        updateBG();
    }


    /// <summary>
    /// 表示ON
    /// </summary>
    /// <param name="sm">このBGに対応するスキルマネージャ</param>
    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        base.DispOn(time, sm, destroy);

        setAlpha(true, 1.0f, dispOnInfo);
        setBgColor(true, dispOnInfo);

        // The excluded ID is refreshed only here, before setCharacterFade; ContinueTime and
        // DispOff reuse it, and 0 means no one is excluded.
        fadeTargetCharacterId = 0;
        if (characterFadeMode != CharacterFadeMode.None)
        {
            if (linkBattleController)
            {
                // 打たれている側がいない場合は、ターゲットＩＤは0
                fadeTargetCharacterId = linkBattleController.GetEnemyTargetID();
            }
        }
        setCharacterFade(true, dispOnInfo);

    }// DispOn()


    /// <summary>
    /// 表示OFF
    /// </summary>
    public override void DispOff(bool destroy)
    {
        base.DispOff(destroy);

        // Fades the plane to 0 with the off timings and lets the stage background, particles and
        // characters return.
        setAlpha(false, 0.0f, dispOffInfo);
        setBgColor(false, dispOffInfo);
        setCharacterFade(false, dispOffInfo);

    }// DispOff()


    /// <summary>
    /// 継続時間セット
    /// </summary>
    /// <param name="addTime"></param>
    /// <param name="sm"></param>
    public override void ContinueTime(float addTime, BriterenSkillManager2 sm)
    {
        base.ContinueTime(addTime, sm);

        // Reapplies the shown state; the plane tween restarts from its current alpha toward 1.
        setAlpha(true, 1.0f, dispOnInfo);
        setBgColor(true, dispOnInfo);
        setCharacterFade(true, dispOnInfo);

    }// ContinueTime()


    /// <summary>
    /// 背景更新
    /// </summary>
    protected virtual void updateBG()
    {
        // Nothing is updated until a target camera is set.
        if (targetCamera == null) return;

        if (targetCameraTransform == null)
        {
            // The camera Z at the first update with no cached transform becomes the zero point for
            // the slide below.
            targetCameraTransform = targetCamera.transform;
            // 初期Z位置を保存
            startZ = targetCameraTransform.position.z;
        }

        //-----------------------------------------------
        // カメラオルソグラフィックサイズに合わせて拡縮
        //-----------------------------------------------

        float camSize = targetCamera.orthographicSize;
        // The scale is 1 at the base size and moves away from 1 by scalingRatio times the relative
        // change; e.g. size 30 on base 20 gives 1.5, or 1.25 with scalingRatio 0.5.
        float rate = camSize / scalingBaseCameraSize;
        rate -= 1.0f;
        rate *= scalingRatio;
        rate = 1.0f + rate;
        // The transform is written only when the scale has changed.
        if (Mathf.Approximately(nowScl.x, rate) == false)
        {
            Vector3 baseScl = Vector3.one * rate;
            myTransform.localScale = baseScl;
            nowScl = baseScl;
        }

        //-----------------------------------------------
        // カメラのパン時に背景をずらして見えないようにする
        //-----------------------------------------------

        float movZ = Mathf.Clamp(targetCameraTransform.position.z - startZ, 0.0f, 200.0f);
        // Forward camera movement of up to 200 units shifts the plane by slidePlaneXSize per unit,
        // kept between -startPlaneX and startPlaneX; e.g. startPlaneX 10 with slide -1 gives 5
        // after 5 units, while 30 units give -20, clamped to -10.
        float posX = startPlaneX + (movZ * slidePlaneXSize);
        posX = Mathf.Clamp(posX, -startPlaneX, startPlaneX);
        if (Mathf.Approximately(nowPosX, posX) == false)
        {
            Vector3 planePos = myTransform.localPosition;
            planePos.x = posX;
            myTransform.localPosition = planePos;
            nowPosX = posX;
        }
    }


    protected virtual Color getNowPlaneColor()
    {
        // White, and so alpha 1, when there is no renderer or no _Color; a fade then starts from
        // fully opaque.
        Color col = Color.white;
        if (planeRenderer != null && planeRenderer.materials[0].HasProperty("_Color") == true)
        {
            col = planeRenderer.materials[0].color;
        }

        return col;
    }



    private void setAlpha(bool sw, float alpha, FadeInfo fadeInfo)
    {
        // Any running plane fade is stopped first, so the new fade starts from the current alpha
        // and does not run alongside the old one.
        iTween.StopByName(gameObject, "PlaneAlpha");

        // Times under 0.01 apply the final alpha at once.
        if (fadeInfo.planeAlphaTime < 0.01f)
        {
            UpdatePlaneAlpha(alpha);
        }
        else
        {
            Color col = getNowPlaneColor();
            // The update callback is the private lowercase wrapper, which forwards to the virtual
            // UpdatePlaneAlpha so subclasses can change how alpha is applied.
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "PlaneAlpha",
                "from", col.a,
                "to", alpha,
                "delay", fadeInfo.planeAlphaDelayTime,
                "time", fadeInfo.planeAlphaTime,
                "easetype", fadeInfo.planeAlphaEaseType,
                "onupdate", "updatePlaneAlpha"
            ));
        }

        // 背景フェード
        if (bgFade)
        {
            BriterenWaveStage ws = NorvaLixManager.Instance.GetWaveStageScr();
            if (ws != null)
            {
                if (sw)
                {
                    // The background's transparent value goes to 1 minus bgAlphaValue, clamped to
                    // 0..1; e.g. 0.7 gives 0.3. The same instance ID is passed when ending, so the
                    // stage can match the pair.
                    ws.StartBgValueAnimation(GetInstanceID(), GoeAvatarManager.BgShaderType.Transparent, Mathf.Clamp01(1.0f - fadeInfo.bgAlphaValue),
                        fadeInfo.bgAlphaTime, Color.white, fadeInfo.bgAlphaDelayTime, fadeInfo.bgAlphaEaseType);
                }
                else
                {
                    ws.EndBgValueAnimation(GetInstanceID(), fadeInfo.bgAlphaTime, fadeInfo.bgAlphaDelayTime, fadeInfo.bgAlphaEaseType);
                }
                // パーティクル処理
                ws.SetBgParticle(!sw);
            }
        }

        if (disableCameraParticle)
        {
            BriterenWaveStage ws = NorvaLixManager.Instance.GetWaveStageScr();
            if (ws != null)
            {
                // Camera particles are hidden while the background is shown and made visible again
                // when it is hidden.
                ws.SetCameraParticleCameraVisible(!sw);
            }
        }
    }


    private void updatePlaneAlpha(float value)
    {
        UpdatePlaneAlpha(value);
    }
    protected virtual void UpdatePlaneAlpha(float alpha)
    {
        if (planeRenderer != null)
        {
            // Below 0.01 the renderer is switched off; otherwise it is switched on, and the alpha
            // is written when the material has _Color.
            if (alpha < 0.01f)
            {
                if (planeRenderer.enabled == true)
                {
                    planeRenderer.enabled = false;
                }
            }
            else
            {
                if (planeRenderer.enabled == false)
                {
                    planeRenderer.enabled = true;
                }
                if (planeRenderer.materials[0].HasProperty("_Color") == true)
                {
                    Color col = planeRenderer.materials[0].color;
                    col.a = alpha;
                    planeRenderer.materials[0].color = col;
                }
            }
        }
    }


    protected void setBgColor(bool sw, FadeInfo colInfo)
    {
        if (bgColorAnime)
        {
            BriterenWaveStage ws = NorvaLixManager.Instance.GetWaveStageScr();
            if (ws != null)
            {
                if (sw)
                {
                    // Tints the stage background's ambient value toward bgColor at full strength;
                    // ending uses the same instance ID.
                    ws.StartBgValueAnimation(GetInstanceID(), GoeAvatarManager.BgShaderType.Ambient, 1.0f, colInfo.bgColorTime, bgColor,
                        colInfo.bgColorDelayTime, colInfo.bgColorEaseType);
                }
                else
                {
                    ws.EndBgValueAnimation(GetInstanceID(), colInfo.bgColorTime, colInfo.bgColorDelayTime, colInfo.bgColorEaseType);
                }
            }
        } // if (bgColorAnime)

    }// setBgColor()


    protected void setCharacterFade(bool sw, FadeInfo colInfo)
    {
        // Any mode other than None turns fading on; characterFadePlayer and characterFadeEnemy
        // choose which sides fade.
        if (characterFadeMode == CharacterFadeMode.None)
        {
            return;
        }

        if (characterFadePlayer)
        {
            System.Collections.ArrayList players = NorvaLixManager.Instance.playerUnits;
            for (int i = 0; i < players.Count; i++)
            {
                NorvaLixController2 bc = players[i] as NorvaLixController2;
                if (bc.IsActive())
                {
                    // Inactive units and the excluded target are skipped; an ID of 0 excludes no
                    // one.
                    if (fadeTargetCharacterId != 0 && bc.GetID() == fadeTargetCharacterId)
                    {
                        continue;
                    }
                    characterFade(sw, bc, colInfo);
                }
            }
        }

        if (characterFadeEnemy)
        {
            System.Collections.ArrayList enemys = NorvaLixManager.Instance.enemyUnits;
            for (int i = 0; i < enemys.Count; i++)
            {
                NorvaLixController2 bc = enemys[i] as NorvaLixController2;
                if (bc.IsActive())
                {
                    if (fadeTargetCharacterId != 0 && bc.GetID() == fadeTargetCharacterId)
                    {
                        continue;
                    }
                    characterFade(sw, bc, colInfo);
                }
            }
        }

    }// setCharacterFade()


    private void characterFade( bool sw, NorvaLixController2 bc, FadeInfo colInfo)
    {
        // Showing fades characters out to 0 and hiding brings them back to 1, both over
        // charaAlphaTime.
        float alpha = sw ? 0.0f : 1.0f;
        bc.SetAlphaAnimation(alpha, colInfo.charaAlphaTime, true);
    }


    /// <summary>
    /// ポーズ状態変更
    /// </summary>
    protected override void ChangePause()
    {
        base.ChangePause();

        // アニメーションスピードを弄る
        BriterenUVScroll[] cps = GetComponentsInChildren<BriterenUVScroll>();
        // Every UV scroll under this object follows the pause state.
        if (cps != null)
        {
            for (int i = 0; i < cps.Length; ++i)
            {
                cps[i].SetPause(pause);
            }
        }
    }

    /// <summary>
    /// Only None is tested in code; any other value turns character fading on.
    /// </summary>
    public enum CharacterFadeMode
    {
        None,           // 機能しない
        OtherTarget,    // 動かしているキャラ以外をフェードアウト
    }


    /// <summary>
    /// One set is used for showing and one for hiding, so each direction has its own plane,
    /// background, colour and character timings.
    /// </summary>
    [System.Serializable]
    public class FadeInfo
    {
        public float planeAlphaTime = 1.0f;            // フェードにかける時間
        public iTween.EaseType planeAlphaEaseType = iTween.EaseType.linear;   // イージング指定
        public float planeAlphaDelayTime = 0.0f;        // 遅延時間

        public float bgAlphaTime = 1.0f;          // 背景フェードにかける時間
        public float bgAlphaValue = 0.0f;         // 最終的に変化させる量
        public iTween.EaseType bgAlphaEaseType = iTween.EaseType.linear;   // イージング指定
        public float bgAlphaDelayTime = 0.0f;           // 背景フェードアウト遅延時間

        public float bgColorTime = 1.0f;          // 背景色変えにかける時間
        public iTween.EaseType bgColorEaseType = iTween.EaseType.linear;   // イージング指定
        public float bgColorDelayTime = 0.0f;           // 背景色変え遅延時間

        public float charaAlphaTime = 1.0f;        // キャラアルファ変更時間
    }
}// NorvaLixUltimateBG
