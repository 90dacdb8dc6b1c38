/*
 * Manages one character model through three request slots: nextEquip holds the newest queued load,
 * loadingEquip the one being loaded, and nowEquip the model on screen. Each Update moves a queued
 * request into loading, swaps it in once it reports loaded while the GameObject is active, then
 * cross-fades the base clip, applies the X offset, and steps the alpha, colour, edge-colour and
 * blend-weight animations into the shown model. Nearly every query and setter goes through
 * nowEquip or its body and returns a fallback (null, the root transform, radius 1) when nothing is
 * shown. Faces are switched by ChangeFace, and a blink coroutine alternates Blink and Default only
 * while no other expression is set. During hit stop of the top battle controller the whole Update
 * is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BRITEREN Avatar.
/// </summary>
[RequireComponent(typeof(BriterenAssetBundleRequest))]
[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatar")]
public class BriterenAvatar : MonoBehaviour {
    
    // ------------------------------
    // ■ パブリック変数.
    // ------------------------------
    // キャラクター名.
    public string avatarName;
    
    // 現在のキャラクター.
    private BriterenAvatarRequest nowEquip;
    
    // ロード後切り替え対象のキャラクター.
    private BriterenAvatarRequest nextEquip;
    
    // ロード中のキャラクター.
    private BriterenAvatarRequest loadingEquip;
    
    // Prefab内にあらかじめ作成しておくObject.
    public GoeAvatarBody presetBody;
    
    // 初期Requestリクエスト.
    public string initBodyAssetName;
    /// <summary>
    /// Awake passes initBodyAssetName and this array to LoadAvatar; when the name is empty and the
    /// array is null or empty, no request is created at all.
    /// </summary>
    public string[] initEquipAssetNames;
    
    // エッジ太さ
    public float baseEdgeSize;
    
    // エッジ太さの更新.
    private bool updateEdgeSize;
    
    // モデルオフセットX.
    public float modelOffsetX = 0f;
    
    // Rendererレイヤー.
    private int renderLayer = 0;
    
    // Colliderレイヤー.
    private int colliderLayer = 0;
    
    // Collider配列.
    public Collider[] myColliders;
    
    // ベースアニメーション.
    public string baseAnimationName;
    
    // アニメーション関連.
    private GoeAnimeLinearFloat alphaFadeAnimation;
    /// <summary>
    /// Second fade, set by SetAlphaAnimation with no2 true and dropped once it reports its end; its
    /// value is multiplied with the first fade's.
    /// </summary>
    [System.NonSerialized]
    private GoeAnimeLinearFloat alphaFadeAnimation2;
    
    // カラーアニメーション.
    private BriterenAnimeColorBase colorAnimation;
    /// <summary>
    /// Drives nowEdgeModelColor; while it exists, the edge colour is pushed to nowEquip every
    /// frame.
    /// </summary>
    [System.NonSerialized]
    private BriterenAnimeColorBase edgeColorAnimation;
    
    // Body Blend Weight アニメーション.
    [System.NonSerialized]
    private string targetBlendWeightAnimationName;
    /// <summary>
    /// Created by SetBlendWeight and dropped when it ends or when SetSkillAnimation starts a
    /// non-idle clip; its clamped value becomes the weight of targetBlendWeightAnimationName.
    /// </summary>
    [System.NonSerialized]
    private GoeAnimeLinearFloat blendWeightAnimation;
    
    
    // 自キャラキャッシュ.
    [HideInInspector]
    public GameObject myGameObject;
    
    // キャラTransform.
    [HideInInspector]
    public Transform myTransform;
    
    // スキル制御.
    [HideInInspector]
    public BriterenSkillManager2 mySkillManager;
    
    // Bodyアニメーション.
    [HideInInspector]
    public Animation myBodyAnimation;
    
    // 現在の表情.
    public LooksType currentLooks = LooksType.Default;

	/// <summary>
	/// 表情セット用Data.
	/// </summary>
    [SerializeField]
    private BriterenAvatarSkinEquip myFace = null;

	/// <summary>
	/// 現在の衣装名.
	/// </summary>
	private string nowCostumeName;
    
    // ------------------------------
    // ■ プライベート変数.
    // ------------------------------
    // Body Animation.
    public float bodyScaleAnime = 1f;
    
    // BaesEdgeRatio.
    public float baesEdgeRatio = 1f;
    
    // ElsaMariaコーラー.
    public Color elsaMariaColor = new Color(0.462f, 0.921f, 0.466f);
    
    // 現在のアルファ値(0～1).
    private float nowModelAlpha = 1f;
    
    // The first fade's own value (0-1), kept after it ends.
    [System.NonSerialized]
    private float nowModelAlpha1 = 1f;
    
    // 現在のアルファ値2(0～1).
    [System.NonSerialized]
    private float nowModelAlpha2 = 1f;
    
    // 現在のモデルの色.
    private Color nowModelColor = Color.white;
    
    // 現在のエッジカラー.
    [System.NonSerialized]
    private Color nowEdgeModelColor = Color.black;

	/// <summary>
	/// 表情種別
	/// </summary>
	public enum LooksType
	{
		/// <summary>
		/// Default and Blink are the two faces ExecStartBlink alternates between; the others block
		/// blinking until the face returns to Default.
		/// </summary>
		Default = 0,
		Blink = 1,

		Hurt = 2,
		Attack = 3,
		Joy = 4,

		Extra1 = 5,
		Extra2 = 6,
	}
    
    /// <summary>
    /// 初期化.
    /// </summary>
	protected virtual void Awake()
    {
        // Cached first because LoadAvatar below reaches updateLoading, which reads myGameObject.
        // Awake does not assign myTransform; createAvatarRequest and the position queries read the
        // value already stored on the component.
        myGameObject = gameObject;
        // With a base of 1, adjustEdgeSize compares the raw localScale against 1 until SetScale
        // supplies another base.
        edgeBaseScaleSize = 1f;
        
        // A body already inside the prefab is wrapped in a request with no asset name and shown at
        // once, so there is a model before any load finishes.
        if (presetBody) {
            // presetBodyがあるなら使用する.
            nowEquip = createAvatarRequest();
            nowEquip.parentAvatar = this;
            
            nowEquip.bodyAssetName = null;
            nowEquip.bodyObject = presetBody.gameObject;
            nowEquip.bodyScr = presetBody;
            
            // A null name keeps nowCostumeName; while it is empty, the body's initCostumeName is
            // chosen and applied.
            ChangeCostume(null);
        }
        
        // ロード開始
        LoadAvatar(initBodyAssetName, initEquipAssetNames);

		// Restarts the blink coroutine; changeAvatar restarts it again for each newly shown model.
		StartBlink();
    }
    
    /// <summary>
    /// アップデート.
    /// </summary>
	protected virtual void Update()
    {
        // スキル発動演出中(ヒットストップ)は止める.
        if (mySkillManager) {
            // If the top controller's skill manager reports hit stop, the rest of Update is
            // skipped: no load swap, base cross-fade, colour or blend-weight step. LateUpdate has
            // no such check, so offset and edge size still update.
            NorvaLixController2 bc = mySkillManager.GetTopBattleController();
            if (bc) {
                BriterenSkillManager2 sm = bc.GetSkillManager();
                if (sm && sm.IsHitStop()) {
                    return;
                }
            }
        }
        
        // Loading runs before the animation step so a model swapped in this frame already gets the
        // base clip cross-fade.
        updateLoading();
        updateAnimation();
        
        // Offset.
        if (!Mathf.Approximately(modelOffsetX, 0f)) {
            UpdateOffsetX();
        }
        
        // モデルカラーアニメーションの更新.
        updateModelColorAnimation();
        
        // アニメーションのブレンドウェイトアニメーションの更新.
        updateBlendWeightAnimation ();
    }

    /// <summary>
    /// Steps the blend-weight animation and writes its value, clamped to 0–1, as the weight of the
    /// target clip and of its queued clone, but only while they are playing.
    /// </summary>
    protected void updateBlendWeightAnimation()
    {
        if( blendWeightAnimation != null)
        {
            blendWeightAnimation.Update();

            float weight = Mathf.Clamp01( blendWeightAnimation.getValue() );

            // The value was read before the animation is dropped, so its final value is still
            // written on the frame it ends.
            if( blendWeightAnimation.isEnd() ) {
                blendWeightAnimation = null;
            }

            Animation anim = GetAnimation();

            if( anim != null && !string.IsNullOrEmpty( targetBlendWeightAnimationName ) )
            {
                if( anim.IsPlaying( targetBlendWeightAnimationName ) ) {
                    anim[ targetBlendWeightAnimationName ].weight = weight;
                }

                // アニメーション名の後ろに「 - Queued Clone」がついたアニメーションの対応.
                string targetAnimName = targetBlendWeightAnimationName + " - Queued Clone";
                // CrossFadeQueued plays a copy of the state named with this suffix, so the copy
                // needs the same weight as the original.
                if( anim.IsPlaying( targetAnimName ) ) {
                    anim[ targetAnimName ].weight = weight;
                }
            }
        }
    }

    /// <summary>
    /// モデルのカラーアニメーションの更新.
    /// </summary>
    protected void updateModelColorAnimation()
    {
        // Set when alpha or colour changed, so UpdateModelColor runs at most once per frame for
        // both.
        bool colUpdate = false;
        
        // アルファ値.
        if (alphaFadeAnimation != null || alphaFadeAnimation2 != null) {
            
            float alphaA = nowModelAlpha1;
            if (alphaFadeAnimation != null) {
                alphaFadeAnimation.Update();
                // nowModelAlpha1 keeps the value so SetAlphaAnimation can start the next fade of
                // this slot from where this one stopped.
                alphaA = nowModelAlpha1 = alphaFadeAnimation.getValue();
                
                if (alphaFadeAnimation.isEnd()) {
                    alphaFadeAnimation = null;
                }
            }
            
            float alphaB = nowModelAlpha2;
            if (alphaFadeAnimation2 != null) {
                alphaFadeAnimation2.Update();
                alphaB = nowModelAlpha2 = alphaFadeAnimation2.getValue();
                
                if (alphaFadeAnimation2.isEnd()) {
                    alphaFadeAnimation2 = null;
                }
            }
            
            // The two fades multiply. For example, 0.5 from the first and 0.6 from the second give
            // an alpha of 0.3, so either one can hide the model without undoing the other. A fade
            // that has ended keeps its last value.
            float alpha = alphaA * alphaB;
            // Exact comparison: only a changed product repaints the model. On every change, not
            // only when crossing the threshold, the battle controller is told to stop idle skill
            // buffs below 0.5 (for example 0.3) and to restart them at 0.5 or more (for example
            // 0.6).
            if (nowModelAlpha != alpha) {
                nowModelAlpha = alpha;
                colUpdate = true;
                
                // idleのスキルバフ反映を止める開始.
                NorvaLixController2 bc = GetBattleController();
                if (bc != null) {
                    if (nowModelAlpha < 0.5f) {
                        bc.StopSkillBuffIdle();
                    } else {
                        bc.RestartSkillBuffIdle();
                    }
                }
            }
        }
        
        // カラー.
        if (colorAnimation != null) {
            // The value is read before the finished animation is dropped, so its last colour is
            // still applied.
            colorAnimation.Update();
            Color col = colorAnimation.getValue();
            
            if (colorAnimation.isEnd()) {
                colorAnimation = null;
            }
        
            if (nowModelColor != col) {
                nowModelColor = col;
                colUpdate = true;
            }
        }
        
        // モデルカラー更新.
        if (colUpdate) {
            // UpdateModelColor combines the stored colour with the stored alpha, so a fade and a
            // colour animation never overwrite each other.
            UpdateModelColor();
        }
        
        // エッジカラー.
        if (edgeColorAnimation != null) {
            // Unlike the model colour, the edge colour is pushed every frame the animation exists,
            // whether or not it changed.
            edgeColorAnimation.Update();
            nowEdgeModelColor = edgeColorAnimation.getValue();
            
            if (edgeColorAnimation.isEnd()) {
                edgeColorAnimation = null;
            }
            
            UpdateEdgeColor();
        }
    }
    
    /// <summary>
    /// モデルカラー更新.
    /// </summary>
    public void UpdateModelColor ()
    {
        // Does nothing without a shown model; changeAvatar writes the same colour and alpha onto
        // each newly shown model.
        if (nowEquip) {
            // The colour's own alpha is dropped: colour (1, 0, 0, 1) with nowModelAlpha 0.3 is
            // sent as (1, 0, 0, 0.3).
            Color colour = new Color(nowModelColor.r, nowModelColor.g, nowModelColor.b, nowModelAlpha);
            nowEquip.SetColor(colour, true);
        }
    }
    
    /// <summary>
    /// エッジカラー更新.
    /// </summary>
    public void UpdateEdgeColor ()
    {
        if (nowEquip) {
            nowEquip.SetEdgeColor(nowEdgeModelColor);
        }
    }
    
    /// <summary>
    /// ポストアップデート.
    /// </summary>
	protected virtual void LateUpdate()
    {
        // Runs even during hit stop, since only Update checks for it.
        if (!Mathf.Approximately(modelOffsetX, 0f)) {
            UpdateOffsetX();
        }
        
        // SetScale, CopyBodyScale, AdjustEdgeSize and changeAvatar only raise the flag, so several
        // scale changes in one frame cost one adjustment here; it is cleared before the call.
        if (updateEdgeSize) {
            updateEdgeSize = false;
            adjustEdgeSize();
        }
    }

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected virtual void OnDestroy()
    {
        // Only a named avatar is removed from the manager, and only while the manager instance
        // still exists.
        if (!string.IsNullOrEmpty(avatarName) && GoeAvatarManager.Instance) {
            GoeAvatarManager.Instance.DestroyAvatar(this);
        }
    }
    
    // スケール調整用.
    private float edgeBaseScaleSize = 1f;
        
    // シーン上にスケール調整用のGizmosを表示する.
    void OnDrawGizmos()
    {
        Gizmos.color = Color.gray;
        // The wire sphere's radius shows bodyScaleAnime, the factor CopyBodyScale uses.
        Gizmos.DrawWireSphere(this.transform.position, bodyScaleAnime);
    }

    /// <summary>
    /// データを初期状態に戻す関数.
    /// </summary>
    public void ResetData()
    {
        // Only the stored factors go back to 1; the transform scale and the edge size stay as they
        // are until the next SetScale or adjustment.
        edgeBaseScaleSize = 1f;
        bodyScaleAnime = 1f;

        if (mySkillManager) {
            mySkillManager.ResetData();
        }
    }
    
    /// <summary>
    /// エディタ上で初期設定する.
    /// </summary>
    private void editorSetup()
    {
        // Fills the cached references and the collider list for the inspector.
        myTransform = transform;
        mySkillManager = GetComponent<BriterenSkillManager2>();
        myBodyAnimation = GetComponent<Animation>();
        
        // 当たり判定を自動収集する.
        myColliders = GetComponentsInChildren<Collider>();
        // Colliders on weak-point or target-point objects are set to null instead of removed, so
        // the array keeps its length and SetColliderLayer and SetColliderEnable skip those slots.
        for (int i = 0; i < myColliders.Length; i++) {
            Collider col = myColliders[i];
            if (col.GetComponent<BriterenAvatarWeakPoint>()) {
                myColliders[i] = null;
            } else if (col.GetComponent<BriterenAvatarTargetPoint>()) {
                myColliders[i] = null;
            }
        }

        // The first GoeAvatarBody on this object or its children, or null, becomes the preset body
        // that Awake shows without loading.
        GoeAvatarBody body = GetComponentInChildren<GoeAvatarBody>();
        presetBody = body;
    }
    
    /// <summary>
    /// Called after each material change and on every avatar swap; does nothing while no model is
    /// shown.
    /// </summary>
    public void InitShader ()
    {
        if (nowEquip) {
            nowEquip.SetLatestShader();
        }
    }
    
    /// <summary>
    /// AvatarNameを設定する.
    /// </summary>
    /// <param name="avaName">Ava name.</param>
    public void SetAvatarName(string avaName)
    {
        // The name is stored even when empty, but the GameObject is renamed only for a non-empty
        // one; an empty name also keeps OnDestroy from unregistering the avatar.
        avatarName = avaName;
        if (!string.IsNullOrEmpty (avaName)) {
            myGameObject.name = avaName;
        }
    }
    
    /// <summary>
    /// オートアバター名を設定する.
    /// </summary>
    public void SetAutoAvatarName()
    {
        // Only the stored name changes; the GameObject keeps its name.
        avatarName = GoeAvatarManager.Instance.CreateAutoAvatarName();
    }
    
    /// <summary>
    /// AvatarNameを取得する.
    /// </summary>
    public string GetAvatarName()
    {
        return avatarName;
    }
    
    /// <summary>
    /// プレイヤーかどうか.
    /// </summary>
    public bool IsPlayer() {
        // Exact, case-sensitive match; IsFriend works the same way with its own name.
        return avatarName == "player";
    }

	/// <summary>
	/// フレンドかどうか.
	/// </summary>
	public bool IsFriend() {
		return avatarName == "friend";
	}
    
    /// <summary>
    /// モデルをロードする.
    /// </summary>
    /// <param name="bodyAssetName">アセットのBody名.</param>
    /// <param name="equipAssetNames">アセットのEquip名一覧.</param>
    public void LoadAvatar(string bodyAssetName, string[] equipAssetNames)
    {
        // ケリ姫Avatarの場合は初期アセットなしの場合はリクエストを行わない.
        if (string.IsNullOrEmpty (bodyAssetName) && 
            (equipAssetNames == null || equipAssetNames.Length == 0)) {
            // Returning here leaves any pending nextEquip and loadingEquip untouched.
            return;
        }

        // 次の切り替え対象リクエストがあるなら削除する.
        if (nextEquip) {
            // Only the newest queued request survives. A request already in loadingEquip is not
            // cancelled; it is shown first, and the new one starts loading afterwards.
            Destroy (nextEquip.gameObject);
        }
        nextEquip = null;
        
        // アバター生成リクエスト.
        BriterenAvatarRequest equip = createAvatarRequest();
        equip.parentAvatar = this;
        equip.SetAvatarRequest(bodyAssetName, equipAssetNames);
        // updateLoading runs at once: if nothing is loading, the request starts now, and if it
        // reports loaded straight away it is swapped in during this call.
        nextEquip = equip;
        
        // 更新.
        updateLoading();
    }
    
    /// <summary>
    /// モデルをロードする.
    /// </summary>
    /// <param name="bodyAssetName">アセットのBody名.</param>
    public void LoadAvatar(string bodyAssetName) {
        // Same rules with no equip list, so an empty body name makes no request.
        LoadAvatar(bodyAssetName, null);
    }
    
    /// <summary>
    /// コピーする.
    /// </summary>
    /// <param name="srcAvatar">元データで利用しているアバター.</param>
    public void CopyAvatar(BriterenAvatar srcAvatar)
    {
        if (srcAvatar) {
            // Only the shown model's asset names are copied; requests of the source that are still
            // queued or loading are ignored, and the avatar name stays as it is.
            BriterenAvatarRequest equip = srcAvatar.GetNowEquip();
            
            if (equip) {
                string bodyAssetName = equip.GetBodyAssetName();
                string[] equipAssetNames = equip.GetEquipAssetNames();
                // 名前はコピーしない.
                
                // ロードを開始する.
                LoadAvatar(bodyAssetName, equipAssetNames);
            }
        }
    }

    /// <summary>
    /// ロード中確認.
    /// </summary>
    public bool CheckLoading()
    {
        // True when every existing slot reports loaded; empty slots count as done, so an avatar
        // with no requests at all also returns true.
        if (nowEquip && !nowEquip.CheckLoading()) {
            return false;
        }
        if (nextEquip && !nextEquip.CheckLoading()) {
            return false;
        }
        if (loadingEquip && !loadingEquip.CheckLoading()) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// ローディング中かどうか.
    /// </summary>
    public bool CheckLoadingEquipState()
    {
        // Only an in-progress load counts; a request waiting in nextEquip does not.
        if (loadingEquip != null) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 生成完了したか.
    /// ロード中では無い & 次の切り替え対象が無い & 現在使われているモデルがある状態かどうか.
    /// </summary>
    public bool CheckCompleteEquip()
    {
        // All three checks must pass: nothing loading, nothing queued, and a model on screen.
        if (loadingEquip != null) {
            return false;
        }
        if (nextEquip != null) {
            return false;
        }
        if (nowEquip == null) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// モデルを破棄する.
    /// </summary>
    public void DestroyAvatar()
    {
        // Destroy takes effect at the end of the frame, but the slots are cleared at once, so
        // updateLoading never touches these requests again.
        if (nextEquip) {
            Destroy (nextEquip.gameObject);
        }
        nextEquip = null;
        
        if (loadingEquip) {
            Destroy (loadingEquip.gameObject);
        }
        loadingEquip = null;
        
        if (nowEquip) {
            Destroy (nowEquip.gameObject);
        }
        nowEquip = null;
    }
    
    /// <summary>
    /// スキル制御を取得.
    /// </summary>
    /// <returns>スキル制御.</returns>
    public BriterenSkillManager2 GetSkillManager()
    {
        return mySkillManager;
    }
    
    /// <summary>
    /// アニメーションを取得.
    /// </summary>
    /// <returns>The animation.</returns>
    public Animation GetAnimation()
    {
        // Uses the shown body's own Animation, not myBodyAnimation on this object; null while no
        // model is shown.
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                return body.myAnimation;
            }
        }
        return null;
    }

    /// <summary>
    /// 与えられた条件の中で、再生しているアニメーションがあれば、そのアニメーションを返す.
    /// </summary>
    /// <returns>The enabled animation state.</returns>
    public AnimationState GetEnabledAnimationState()
    {
        // Layer 5 is where SetSkillAnimation puts skill clips; the first enabled state found on it
        // is returned.
        Animation anim = GetAnimation();

        if( anim != null )
        {
            foreach (AnimationState state in anim)
            {
                if( state.layer == 5 && state.enabled ) {
                    return state;
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// ベースアニメーションをセット.
    /// </summary>
    /// <param name="aniname">アニメーション名.</param>
    public void SetBaseAnimation(string aniname) {
        // Only stored; updateAnimation cross-fades to this clip on every frame that is not in hit
        // stop.
        baseAnimationName = aniname;
    }

    /// <summary>
    /// スキルアニメーション.st.
    /// </summary>
    public void SetSkillAnimation(string aniname, WrapMode wmode, float fadeLength, bool noRestart = false)
    {
        // Nothing happens when no model is shown or the clip is not on its Animation.
        Animation anim = GetAnimation();
        if (anim == null) {
            return;
        }
        
        if (anim[aniname] != null) {
            // Any clip other than idle is played on layer 5; idle instead lets the running skill
            // clips end.
            if (aniname.CompareTo("idle") != 0) {

                string qClonename = null;
                if( noRestart ) {
                    qClonename = aniname + " - Queued Clone";
                }

                // レイヤー調整.
                foreach (AnimationState state in anim)
                {
                    if (state.enabled && state.layer == 5) {
                        if( noRestart ) {
                            // 同じアニメーションの場合はなにもしない.
                            if( state.name.CompareTo( aniname ) == 0 || state.name.CompareTo( qClonename ) == 0 ) {
                                return;
                            }
                        }

                        // ClampForever keeps each earlier skill clip on its last frame while the
                        // new clip fades in over it.
                        state.wrapMode = WrapMode.ClampForever;
                    }
                }

                // スキルアニメーション中は idle やスキル発動時アニメーションブレンドウェイト変更アニメーションを無効にする.
                blendWeightAnimation = null;
                targetBlendWeightAnimationName = null;
                
                anim[aniname].wrapMode = wmode;
                anim[aniname].layer = 5;
                // PlayNow starts the cross-fade at once instead of waiting for queued clips to
                // finish.
                anim.CrossFadeQueued(aniname, fadeLength, QueueMode.PlayNow);
            } else {
                foreach (AnimationState state in anim)
                {
                    if (state.enabled && state.layer == 5) {
                        // Once lets each skill clip end after its current pass, leaving the lower
                        // layers visible.
                        state.wrapMode = WrapMode.Once;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// スキルアニメーションを停止.
    /// </summary>
    public void StopSkillAnimation(bool immediate)
    {
        // With immediate, each enabled layer-5 clip gets weight 0 and stops now, and its wrap mode
        // goes back to Default; otherwise Once lets it finish its current pass.
        Animation anim = GetAnimation();
        if (anim == null) {
            return;
        }
        
        // レイヤー調整.
        foreach (AnimationState state in anim)
        {
            if (state.enabled && state.layer == 5) {
                if (immediate) {
                    state.wrapMode = WrapMode.Default;
                    state.weight = 0f;
                    anim.Stop(state.name);
                } else {
                    state.wrapMode = WrapMode.Once;
                }
            }
        }
    }

    /// <summary>
    /// Same as above, but only for the named clip or its queued clone, and only the first match,
    /// because of the break.
    /// </summary>
    public void StopSkillAnimation( string stopName, bool immediate )
    {
        Animation anim = GetAnimation();
        if (anim == null) {
            return;
        }

        string qClonename = stopName + " - Queued Clone";

        // レイヤー調整.
        foreach (AnimationState state in anim)
        {
            if (state.enabled && state.layer == 5) {
                if( state.name.CompareTo( stopName ) == 0 || state.name.CompareTo( qClonename ) == 0 ) {
                    if (immediate) {
                        state.wrapMode = WrapMode.Default;
                        state.weight = 0f;
                        anim.Stop(state.name);
                    } else {
                        state.wrapMode = WrapMode.Once;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// アニメーション再生スピードを指定する.
    /// </summary>
    /// <param name="speed">速度.</param>
    public void SetAnimationSpeed(float speed)
    {
        // Speeds of 0 or below become 0.0001, e.g. -1 gives 0.0001; the speed is set on every
        // state, the base clip included.
        speed = Mathf.Max( speed, 0.0001f );

        Animation anim = GetAnimation();
        
        if (anim) {
            foreach (AnimationState state in anim)
            {
                state.speed = speed;
            }
        }
    }

	/// <summary>
	/// コライダーレイヤーセット.
	/// </summary>
	public void SetColliderLayer(int setlayer)
    {
        // Stored so changeAvatar can apply it to the next model, which it does only for layers
        // above 0.
        colliderLayer = setlayer;
        
        // Avatar.
        if (myColliders != null) {
            for (int i = 0; i < myColliders.Length; i++) {
                Collider myCollider = myColliders[i];
                if (myCollider) {
                    myCollider.gameObject.layer = setlayer;
                }
            }
        }
        
        // AvatarBody.
        if (nowEquip) {
            // The body keeps its own colliders, separate from myColliders, and sets their layer
            // itself.
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body) {
                body.SetColliderLayer(setlayer);
            }
        }
    }
    
    /// <summary>
    /// コライダー有効化.
    /// </summary>
    public void SetColliderEnable(bool sw)
    {
        // Avatar.
        if (myColliders != null) {
            for (int i = 0; i < myColliders.Length; i++) {
                Collider myCollider = myColliders[i];
                if (myCollider) {
                    myCollider.enabled = sw;
                }
            }
        }
        
        // AvatarBody.
        if (nowEquip) {
            // Unlike the layers, this switch is not stored, so changeAvatar does not apply it to a
            // later model.
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body) {
                body.SetColliderEnable(sw);
            }
        }
    }

	/// <summary>
	/// レンダラーレイヤーセット.
	/// </summary>
	public void SetRendererLayer(int setlayer)
    {
        // Stored so changeAvatar can apply it again to a newly shown model when it is above 0.
        renderLayer = setlayer;
        
        if (nowEquip) {
            nowEquip.SetRendererLayer(setlayer);
        }
    }

	/// <summary>
	/// Renderer一覧の取得.
	/// </summary>
	/// <returns>The renderer.</returns>
	public List<Renderer> GetRendererList()
    {
        if (nowEquip) {
            // Null while no model is shown.
            return nowEquip.GetRendererList();
        }

        return null;
    }
    
    /// <summary>
    /// 自分のバトル制御.
    /// </summary>
    public NorvaLixController2 GetBattleController()
    {
        if (mySkillManager) {
            // Null when there is no skill manager; callers in this class check for that.
            return mySkillManager.GetBattleController();
        }
        return null;
    }
    
    /// <summary>
    /// ターゲットポイントを取得する.
    /// </summary>
    /// <param name="targetPos">ポイント.</param>
    /// <param name="targetR">半径.</param>
    public void GetTargetPointAndRadius(out Vector3 targetPos, out float targetR)
    {
        // 初期値.
        targetPos = myTransform.position;
        // Defaults are the root position and radius 1; only the radius is scaled, by localScale.z,
        // so radius 0.8 at scale 2 becomes 1.6.
        targetR = 1f;
        
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myTargetPoint) {
                targetPos = body.myTargetPoint.myTransform.position;
                targetR = body.myTargetPoint.radius;
            }
        }
        
        // スケール反映.
        targetR = targetR * myTransform.localScale.z;
    }

    /// <summary>
    /// ターゲットの半径を取得する.
    /// </summary>
    public float GetTargetRadius()
    {
        // 初期値.
        float targetR = 1f;

        // Same rules as GetTargetPointAndRadius, without the position.
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myTargetPoint) {
                targetR = body.myTargetPoint.radius;
            }
        }

        // スケール反映.
        targetR = targetR * myTransform.localScale.z;

        return targetR;
    }
    
    /// <summary>
    /// TargetPointの座標を取得する.
    /// </summary>
    public Vector3 GetTargetPoint()
    {
        // Falls back to the root position when there is no model, body or target point.
        Vector3 targetPoint = myTransform.position;
        
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myTargetPoint) {
                targetPoint = body.myTargetPoint.myTransform.position;
            }
        }
        return targetPoint;
    }
    
    /// <summary>
    /// ターゲットのTransformを取得する.
    /// </summary>
    public Transform GetTargetTransform()
    {
        // Falls back to the root transform, so the result is never null once myTransform is set.
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myTargetPoint) {
                return body.myTargetPoint.myTransform;
            }
        }
        return myTransform;
    }
    
    /// <summary>
    /// ターゲットポイントを取得する.
    /// </summary>
    /// <param name="targetPos">ポイント.</param>
    /// <param name="cameraR">半径.</param>
    public void GetTargetPointAndCameraRadius(out Vector3 targetPos, out float cameraR)
    {
        // 初期値.
        targetPos = myTransform.position;
        // Same rules as GetTargetPointAndRadius, but the radius comes from GetCameraR on the
        // target point.
        cameraR = 1f;
        
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myTargetPoint) {
                targetPos = body.myTargetPoint.myTransform.position;
                cameraR = body.myTargetPoint.GetCameraR();
            }
        }
        
        // スケール反映.
        cameraR = cameraR * myTransform.localScale.z;
    }

	/// <summary>
	/// HPバーの表示位置を取得.
	/// </summary>
	public Vector3 GetHpPoint()
    {
        // Uses the body's name point when there is one, otherwise the root position.
        Vector3 tPoint = myTransform.position;
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body && body.myNamePoint) {
                tPoint = body.myNamePoint.GetPosition();
            }
        }        
        return tPoint;
    }

    /// <summary>
    /// 指定した名前の子を取得.
    /// </summary>
    /// <param name="nodename">名前.</param>
    /// <returns>ノード情報.</returns>
    public Transform GetNode (string nodename)
    {
        // Null when no model is shown or the request finds no node with that name.
        if (nowEquip) {
            Transform trs = nowEquip.GetNode(nodename);
            if (trs) {
                return trs;
            }
        }
        return null;
    }
    
    /// <summary>
    /// 指定した座標に近いボーンを取得する.
    /// </summary>
    /// <param name="pos">座標.</param>
    public Transform SearchPierceNode(Vector3 pos)
    {
        // Returns the body collider whose transform is nearest to pos, comparing squared
        // distances. The start limit of 100000 is about 316 units, so when every collider is
        // farther away, or none exists, the root transform is returned.
        Transform retTrs = myTransform;
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.GetAvatarBody();
            if (body) {
                float minsqr = 100000f;
                for (int i = 0; i < body.myColliders.Length; i++)
                {
                    Collider col = body.myColliders[i];
                    if (col) {
                        Transform trs = col.transform;
                        Vector3 d = trs.position - pos;
                        float sqr = d.sqrMagnitude;
                        if (sqr < minsqr) {
                            minsqr = sqr;
                            retTrs = trs;
                        }
                    }
                }
            }
        }
        return retTrs;
    }
    
    /// <summary>
    /// 弱点情報を取得する.
    /// </summary>
    /// <param name="col">Collider.</param>
    public BriterenAvatarWeakPoint GetWeakPoint(Collider col)
    {
        // The weak-point queries here and below use bodyScr directly and return null without a
        // body.
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                return body.GetWeakPoint(col);
            }
        }
        return null;
    }

	/// <summary>
	/// 最も近い弱点POINTを取得する.
	/// </summary>
	public BriterenAvatarWeakPoint GetNearWeakPoint(Vector3 pos)
    {
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                return body.GetNearWeakPoint(pos);
            }
        }
        return null;
    }
    
    /// <summary>
    /// 弱点一覧を取得する.
    /// </summary>
    public List<BriterenAvatarWeakPoint> GetWeakPointList()
    {
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                return body.GetWeakPointList();
            }
        }
        return null;
    }

    /// <summary>
    /// 現在のBodyを取得する.
    /// </summary>
    public GoeAvatarBody GetAvatarBody()
    {
        if (nowEquip) {
            return nowEquip.bodyScr;
        }
        return null;
    }
    
    /// <summary>
    ///  指定パーツタイプを非アクティブ化.
    /// </summary>
    public void InactiveWeakPoint(NorvaLix.PartsType ptype)
    {
        // Returns before the body is touched, so the Body part is never switched off.
        if (ptype == NorvaLix.PartsType.Body) {
            // ボディは常時アクティブ(弾と食らい判定をとるため)
            return;
        }
        
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                body.InactiveWeakPoint(ptype);
            }
        }
    }
    
    /// <summary>
    /// 指定Materialで上書きする.
    /// </summary>
    /// <param name="newMaterial">Material.</param>
    public void ChangeMaterial(Material newMaterial)
    {
        // InitShader runs even when the request has no body, as long as a model is shown.
        if (nowEquip) {
            GoeAvatarBody body = nowEquip.bodyScr;
            if (body) {
                body.ChangeMaterial(newMaterial);
            }
            InitShader();
        }
    }
    
    /// <summary>
    /// 指定した Material で上書きする.
    /// </summary>
    /// <param name="newMaterial">New material.</param>
    /// <param name="rIndex">Render Index. -1 以下の場合は全 renderer.</param>
    public void ChangeMaterial( Material newMaterial, int rIndex )
    {
        // Returns before InitShader when there is no model or no body.
        if (nowEquip == null ) {
            return;
        }

        GoeAvatarBody body = nowEquip.bodyScr;
        if (body == null) {
            return;
        }
        
        body.ChangeMaterial( newMaterial, rIndex );
        InitShader();
    }
    
    /// <summary>
    /// スケールを指定する.
    /// </summary>
    /// <param name="scl">スケール.</param>
    public void SetScale(float scl, float baseScl, float edgeSclRatio)
    {
        // The edge base is baseScl times edgeSclRatio: SetScale(4, 2, 1) gives base 2, ratio 2, so
        // adjustEdgeSize halves the edge; SetScale(2, 2, 1.5) gives base 3, ratio about 0.67, so
        // the edge stays full.
        edgeBaseScaleSize = baseScl * edgeSclRatio;

        myTransform.localScale = new Vector3(scl, scl, scl);
        updateEdgeSize = true;
    }
    
    
    public void SetScale(float scl)
    {
        // The base equals the scale, so the ratio is 1 and the edge stays at baesEdgeRatio.
        SetScale(scl,scl,1f);
    }

    /// <summary>
    /// 現在のスケールを取得する
    /// xの値で取得しているが、通常は全軸同じ値であることが前提
    /// </summary>
    public float GetScale()
    {
        // Only X is read, so a non-uniform scale returns just its X.
        return myTransform.localScale.x;
    }

    /// <summary>
    /// bodyの大きさをコピーする.
    /// </summary>
    /// <param name="sclRatio">倍率.</param>
    public void CopyBodyScale(float sclRatio)
    {
        // The base for the edge is left unchanged: with bodyScaleAnime 1.2 and sclRatio 0.5 the
        // scale becomes 0.6, and the edge is compared against the last edgeBaseScaleSize.
        float bodyScale = bodyScaleAnime * sclRatio;
        myTransform.localScale = new Vector3(bodyScale, bodyScale, bodyScale);
        updateEdgeSize = true;
    }
    
    /// <summary>
    /// エッジサイズを調整する.
    /// </summary>
    public void AdjustEdgeSize()
    {
        // Deferred to LateUpdate, which adjusts once without force.
        updateEdgeSize = true;
    }

    /// <summary>
    /// エッジサイズを調整する: 即時.
    /// </summary>
    public void AdjustEdgeSizeNow( bool force )
    {
        // Adjusts at once and passes force on; a pending flag stays set, so LateUpdate may adjust
        // again this frame.
        adjustEdgeSize( force );
    }

	/// <summary>
	/// BodyアニメーションComponentを取得.
	/// </summary>
	public Animation GetBodyAnimation()
    {
        // Returns the component editorSetup took from this object, not the shown body's Animation
        // that GetAnimation returns.
        return myBodyAnimation;
    }
    
    /// <summary>
    /// ノーマル装備のオブジェクトを取得する.
    /// </summary>
    public GameObject GetNormalEquipObject()
    {
        if (nowEquip) {
            return nowEquip.GetNormalEquipObject();
        }
        return null;
    }
    
	/// <summary>
	/// 現在の元データを取得.
	/// </summary>
	public BriterenAvatarRequest GetNowEquip()
    {
        return this.nowEquip;
    }

    /// <summary>
    /// 追加データを返す.
    /// </summary>
    public BriterenAvatarAdditionalData GetAvatarAdditionalData()
    {
        if (nowEquip == null) {
            return null;
        }
        // The data sits on the shown request's own GameObject; null when either is missing.
        BriterenAvatarSkinEquipAdditionalData cmp = nowEquip.GetComponent<BriterenAvatarSkinEquipAdditionalData>();
        if (cmp == null) {
            return null;
        }
        return cmp.AdditionalData;
    }
    
    // --------------------------------------------------.
    // モデル半透明Animation設定.
    // alpha : 0～1
    // animeTime : 0で即時反映.
    // no2 : 2つめのAlphaへの設定.
    // --------------------------------------------------.
    public void SetAlphaAnimation(float alpha, float animeTime, bool no2 = false)
    {
        if (!no2) {
            // Each slot restarts from its own last value, not from the combined alpha, and
            // replaces any fade still running in that slot.
            alphaFadeAnimation = new GoeAnimeLinearFloat ("alpha", nowModelAlpha1, alpha, animeTime, GoeAnimeBase.LoopMode.None);
        } else {
            alphaFadeAnimation2 = new GoeAnimeLinearFloat ("alpha", nowModelAlpha2, alpha, animeTime, GoeAnimeBase.LoopMode.None);
        }
        
        // A time under 0.01 steps the colour update now instead of waiting for Update; this also
        // advances every other running alpha, colour and edge animation by one step.
        if (animeTime < 0.01f) {
            updateModelColorAnimation ();
        }
    }

    // --------------------------------------------------.
    // モデルカラーAnimation設定.
    public void SetColor(string name, Color col, float animeTime)
    {
        // Starts from the colour currently applied and replaces any running colour animation.
        colorAnimation = new BriterenAnimeLinearColor (name, nowModelColor, col, animeTime, GoeAnimeBase.LoopMode.None);
        
        if (animeTime < 0.01f) {
            updateModelColorAnimation ();
        }
    }
    
    public void SetColorPingPong(string name, Color cola, Color colb, float animeTime)
    {
        // Swings between cola and colb with the PingPong loop mode and is also passed the current
        // colour.
        colorAnimation = new BriterenAnimeLinearPingPongColor (name, cola, colb, nowModelColor, animeTime, GoeAnimeBase.LoopMode.PingPong);
        
        if (animeTime < 0.01f) {
            updateModelColorAnimation ();
        }
    }
    
    
    /// <summary>
    /// 指定アニメが再生中か.
    /// </summary>
    /// <returns><c>true</c>, if color animation was checked, <c>false</c> otherwise.</returns>
    /// <param name="name">Name.</param>
    public bool CheckColorAnimation(string name)
    {
        // The running animation decides whether the name matches; false when none is running.
        if (colorAnimation == null) {
            return false;
        }
        
        return colorAnimation.CheckName(name);
    }
    
    /// <summary>
    /// カラーアニメが再生中か.
    /// </summary>
    /// <returns><c>true</c>, if color animation was checked, <c>false</c> otherwise.</returns>
    public bool CheckColorAnimation()
    {
        if (colorAnimation != null) {
            // Finished non-looping animations were already dropped by updateModelColorAnimation,
            // so they count as not running.
            if (!colorAnimation.CheckName(null)) {
                return true;
            }
        }
        
        return false;
    }
    
    public void SetEdgeColor(string name, Color col, float animeTime)
    {
        // Starts from the current edge colour; only an animation time under 0.01 is applied before
        // the next Update.
        edgeColorAnimation = new BriterenAnimeLinearColor (name, nowEdgeModelColor, col, animeTime, GoeAnimeBase.LoopMode.None);
        
        // 即時反映.
        if (animeTime < 0.01f) {
            updateModelColorAnimation ();
        }
    }
    
    public void SetEdgeColorPingPong(string name, Color cola, Color colb, float animeTime)
    {
        edgeColorAnimation = new BriterenAnimeLinearPingPongColor (name, cola, colb, nowEdgeModelColor, animeTime, GoeAnimeBase.LoopMode.PingPong);
        
        if (animeTime < 0.01f) {
            updateModelColorAnimation ();
        }
    }
    
    /// <summary>
    /// モデルのブレンドウェイトアニメーションを設定する
    /// </summary>
    public void SetBlendWeight(string animationName, float weight, float hokanTime )
    {
        // The weight always starts from 1, not from the clip's current weight; SetSkillAnimation
        // clears both this name and the animation.
        targetBlendWeightAnimationName = animationName;
        blendWeightAnimation = new GoeAnimeLinearFloat (
            "BlendWeight", 1f, weight, hokanTime, GoeAnimeBase.LoopMode.None
        );
    }
    
    /// <summary>
    /// ステータス表示オフセットを取得.
    /// </summary>
    /// <returns>The status view offset.</returns>
    public Vector3 GetStatusViewOffset()
    {
        // The offset comes from the battle controller's job; zero when there is no controller or
        // no data for that job.
        NorvaLixController2 bc = GetBattleController();
        if (bc) {
            // テンプレートの職種から表示オフセット取得.
            int job = bc.GetJob();
            BriterenAvatarStatusViewParam avaData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData(job);
            if (avaData != null) {
                return avaData.statusViewOffsetPos;
            }   
        }
        
        return Vector3.zero;
    }

    /// <summary>
    /// タップ型スキルのファイル名取得.
    /// </summary>
    public string GetTapSkillAssetName(int index)
    {
        // This and the skill-name getters below forward to the shown request and return null when
        // no model is shown.
        if (nowEquip) {
            return nowEquip.GetTapSkillAssetName(index);
        }
        return null;
    }
    
    /// <summary>
    /// 通常使いスキルのファイル名取得.
    /// </summary>
    public string GetNormalSkillAssetName(int index, bool rightDir = true)
    {
        if (nowEquip) {
            return nowEquip.GetNormalSkillAssetName(index, rightDir);
        }
        return null;
    }
    
    /// <summary>
    /// CRI中に使用するタップ型スキルのファイル名を取得する.
    /// </summary>
    public string GetTapCriticalSkillAssetName(int index)
    {
        if (nowEquip) {
            return nowEquip.GetTapCriticalSkillAssetName(index);
        }
        return null;
    }
    
    
    /// <summary>
    /// CRI中に使用する通常スキルのファイル名を取得する.
    /// </summary>
    public string GetCriticalNormalSkillAssetName(int index)
    {
        if (nowEquip) {
            return nowEquip.GetCriticalNormalSkillAssetName(index);
        }
        return null;
    }

    /// <summary>
    /// CRI中に使用する通常スキルのファイル名を取得する(ビュー用).
    /// </summary>
    public string GetCriticalNormalSkillAssetNameforPreView(int index)
    {
        if (nowEquip) {
            return nowEquip.GetCriticalNormalSkillAssetNameforPreView(index);
        }
        return null;
    }

    /// <summary>
    /// EXスキルを取得する.
    /// </summary>
    public string GetExskillAssetName(int index, int exIndex)
    {
        if (nowEquip == null) {
            return null;
        }
        return nowEquip.GetExSkillName(index, exIndex);
    }
    
    /// <summary>
    /// モデルを元値に直した時のスケール値を取得.
    /// </summary>
    /// <returns>スケール値.</returns>
    public float GetModelSize()
    {
        // 1 when no model is shown.
        if (nowEquip) {
            return nowEquip.GetModelSize();
        }
        return 1f;
    }
    
    
    /// <summary>
    /// エッジサイズを調整する.
    /// </summary>
    void adjustEdgeSize()
    {
        // Used by LateUpdate through updateEdgeSize, always without force.
        adjustEdgeSize( false );
    }

    /// <summary>
    /// エッジサイズを調整する.
    /// </summary>
    void adjustEdgeSize( bool force )
    {
        // キャラの大きさに応じてエッジの太さを調整する.
        float val = myTransform.localScale.x / edgeBaseScaleSize;
        // Edges only get thinner when the avatar is larger than the base: scale 3 on base 1.5
        // gives 2, inverted to 0.5, so the edge is 0.5 times baesEdgeRatio; at or below the base
        // it stays at 1.
        if (val > 1f) {
            val = 1f / val;
        } else {
            val = 1f;
        }
        
        float engeSize = val * baesEdgeRatio;
        if (nowEquip) {
            // elsaMariaColor is sent along with every edge size.
            nowEquip.SetEdgeSize(engeSize, elsaMariaColor, force);
        }
    }
    
    /// <summary>
    /// ロードが必要か判定.
    /// </summary>
    void updateLoading()
    {
        // loadingへはnextEquipからコピーする.
        if (loadingEquip == null && nextEquip) {
            // A queued request moves on only when nothing is loading, so loads run one at a time
            // in the order they were queued.
            loadingEquip = nextEquip;
            nextEquip = null;
            loadingEquip.StartLoading();
        }
        
        // ロード完了.
        if (loadingEquip && loadingEquip.CheckLoading() && myGameObject.active) {
            // A finished load waits in loadingEquip until the GameObject is active; a request that
            // completes right after StartLoading is swapped in during the same call.
            changeAvatar(loadingEquip);
            loadingEquip = null;
        }
    }
    
    /// <summary>
    /// アバター切り替え.
    /// </summary>
    void changeAvatar(BriterenAvatarRequest equip)
    {
        // 切り替え.
        equip.ChangeEquip(nowEquip);
        // The new request gets the old one before the old GameObject is destroyed, which happens
        // at the end of the frame.
        if (nowEquip) {
            Destroy (nowEquip.gameObject);
        }
        nowEquip = equip;
        
        // レンダラ調整.
        updateEdgeSize = true;
        
        // Stored layers are applied again only when above 0.
        if (renderLayer > 0) {
            SetRendererLayer(renderLayer);
        }
        
        if (colliderLayer > 0) {
            SetColliderLayer(colliderLayer);
        }

        InitShader();
        
        // Writes the current colour and alpha onto the new model, so a fade that is running
        // carries over.
        nowEquip.SetColor(new Color(nowModelColor.r, nowModelColor.g, nowModelColor.b, nowModelAlpha), true);

        // Applies the stored costume again, or the body's initial one when none is stored.
        ChangeCostume(null);

		StartBlink();

        // バトルコントローラにキャラクター切り替え通知.
        NorvaLixController2 bc = GetBattleController();
        if (bc != null) {
            // The controller is told after the new model is fully set up.
            bc.NotifyChangeEquip();
        }
    }

    /// <summary>
    /// ベースアニメーション更新.
    /// </summary>
    void updateAnimation()
    {
        // Called every frame outside hit stop; CrossFade's default mode stops other clips in the
        // base clip's own layer.
        Animation anim = GetAnimation();
        if (anim == null) {
            return;
        }
        
        // 表情.
        if (!string.IsNullOrEmpty(baseAnimationName)) {
            anim.CrossFade(baseAnimationName);
        }
    }

	/// <summary>
	/// アバター生成リクエスト.
	/// </summary>
    BriterenAvatarRequest createAvatarRequest()
    {
        // Each request is a child of the avatar with zero local position and rotation.
        GameObject go = new GameObject ("AvatarRequest");
        BriterenAvatarRequest equip = go.AddComponent<BriterenAvatarRequest>();
        go.transform.parent = myTransform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        
        return equip;
    }
    
    /// <summary>
    /// モデルオフセット.
    /// </summary>
    public void UpdateOffsetX()
    {
        if (nowEquip) {
            // World +X converted into the avatar's local axes, so the shift always runs along
            // world X: turned 180° about Y, it becomes local (-1, 0, 0), and modelOffsetX 0.5
            // gives (-0.5, 0, 0).
            Vector3 offsetV = myTransform.InverseTransformDirection(1f, 0f, 0f);
            offsetV *= modelOffsetX;
            nowEquip.SetOffsetPosition(offsetV);
        }
    }

    /// <summary>
    /// 表情変更
    /// </summary>
    public void ChangeFace(LooksType type)
    {
		// Setting the face that is already current does nothing, which also keeps the blink loop
		// from setting its face twice.
		if (currentLooks == type) {
			return;
		}

		// The face component is looked up once and kept; without one the request is dropped and
		// currentLooks stays as it was.
		if (myFace == null) {
			myFace = GetFaceSkinEquip ();
			if (myFace == null) {
				return;
			}
		}

		currentLooks = type;
		if (nowEquip != null) {
			myFace.ChangeFace (nowEquip, currentLooks);
		}
	}

    /// <summary>
    /// 表情変更(時間指定)
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="duration">Duration.</param>
	public void ChangeFace(LooksType type, float duration)
    {
        // A timed face stops blinking; the reset coroutine restarts it when it ends.
        StopBlink();

		ChangeFace (type);
		// A positive duration starts a reset without stopping one already running, so the earliest
		// to expire resets the face; zero or less cancels pending resets and leaves blinking
		// stopped.
		if (0f < duration) {
			// StartCoroutine needs an active GameObject, so on an inactive one the face just stays
			// as set.
			if (myGameObject.activeSelf) {
				StartCoroutine ("WaitAndReset", duration);
			}
		} else {
			StopCoroutine ("WaitAndReset");
		}
	}

    /// <summary>
    /// 一定時間待って、デフォルト表情に戻す.
    /// </summary>
    private IEnumerator WaitAndReset(float duration)
    { 
		// It yields before counting, and frames in hit stop are not counted; a 0.5 second face at
		// 60 frames per second lasts about 30 frames that are not in hit stop.
		while(0f < duration)
        {
			yield return null;

			// スキル発動演出中(ヒットストップ)は止める.
			if (mySkillManager) {
				NorvaLixController2 bc = mySkillManager.GetTopBattleController ();
				if (bc) {
					BriterenSkillManager2 sm = bc.GetSkillManager ();
					if (sm && sm.IsHitStop ()) {
						continue;
					}
				}
			}

			duration -= Time.deltaTime;
		}

        // Returns to Default and restarts blinking.
        ResetFace();
    }

	/// <summary>
	/// 表情をデフォルトに戻す.
	/// </summary>
	public void ResetFace()
    {
		ChangeFace (LooksType.Default);

		// Blinking restarts even when the face was already Default.
		StartBlink();
	}

    /// <summary>
    /// 瞬きを始める.
    /// </summary>
	public void StartBlink()
    {
		StopCoroutine ("ExecStartBlink");
		StartCoroutine ("ExecStartBlink");
	}

    /// <summary>
    /// 瞬きを始める.
    /// </summary>
	private IEnumerator ExecStartBlink()
    {
		// Alternates two states: with eyes open, wait for Default, then show Blink for 0.03
		// seconds; while blinking, wait for Blink or Default, show Default, then wait 3 to 4
		// seconds.
		bool isBlink = false;
		float waitTime = 0.1f;

		while(true){
			// While the scene's time is stopped, no blink step runs.
			while(NorvaLixManager.Instance != null && NorvaLixManager.Instance.IsSceneTimeStop()){
				yield return null;
			}

			if(isBlink){

				// Another expression set during a blink holds the loop here until the face is
				// Blink or Default again.
				while(currentLooks != LooksType.Blink){
					if(currentLooks == LooksType.Default) break;
					yield return new WaitForEndOfFrame();
				}

				isBlink = false;

				ChangeFace(LooksType.Default);
				waitTime = Random.Range(3f, 4f);

				// The integer range 0–9 gives a one-in-ten chance of a 0.1 second wait, so a
				// second blink follows quickly.
				if(Random.Range(0,10) == 0)waitTime = 0.1f;
				yield return new WaitForSeconds(waitTime);
			}else{

				// Blinks never replace any other expression; the loop waits until the face is
				// Default.
				while(currentLooks != LooksType.Default){
					yield return new WaitForEndOfFrame();
				}

				isBlink = true;

				ChangeFace(LooksType.Blink);
				waitTime = 0.03f;
				yield return new WaitForSeconds(waitTime);
			}
		}
	}

    /// <summary>
    /// 瞬きを止める.
    /// </summary>
	public void StopBlink()
    {
		// Blinking stays off until StartBlink or ResetFace is called, or a new model is shown.
		StopCoroutine ("ExecStartBlink");
	}

	private BriterenAvatarSkinEquip GetFaceSkinEquip()
    {
		if (nowEquip == null) {
			return null;
		}

		// Searches the shown request's equip names in order and returns the component from the
		// first mapped object that has one.
		string[] skinEquipArray = nowEquip.GetEquipAssetNames();
		if (skinEquipArray != null) {
			for (int i = 0; i < skinEquipArray.Length; ++i) {
				string assetName = skinEquipArray [i];
				if (string.IsNullOrEmpty (assetName)) {
					continue;
				}

				GameObject skinObj = nowEquip.equip2obj [assetName];
				if (skinObj != null) {
					BriterenAvatarSkinEquip equip = skinObj.GetComponent<BriterenAvatarSkinEquip> ();
					if (equip != null) {
						return equip;
					}
				}
			}
		}

		return null;
	}

    /// <summary>
    /// ボディ用のパーティクルを止める.
    /// </summary>
    public void StopBodyParticle()
    {
        // Does nothing when no body is shown; EmissonOffBodyParticle below follows the same rule.
        GoeAvatarBody body = GetAvatarBody();
        if (body != null) {
            body.StopBodyParticle();
        }
    }

    /// <summary>
    /// ボディ用のパーティクルをエミッション命令だけ消す.
    /// </summary>
    public void EmissonOffBodyParticle()
    {
        GoeAvatarBody body = GetAvatarBody();
        if (body != null) {
            body.EmissonOffBodyParticle();
        }
    }
    
    /// <summary>
    /// アバターの視線情報をリセットする.
    /// </summary>
    public void ResetLookAt()
    {
        GoeAvatarBody body = GetAvatarBody();
        if (body == null) {
            return;
        }
        
        // Only the extended body type has look-at data; other bodies are left alone.
        GoeAvatarBodyEx exBody = body as GoeAvatarBodyEx;
        if (exBody == null ) {
            return;
        }
        
        exBody.ResetLookAt(0);
    }

	/// <summary>
	/// 衣装変更.
	/// </summary>
	public void ChangeCostume(string costumeName = null)
	{
		// An empty or null name keeps the stored costume, so ChangeCostume() applies the current
		// one again.
		if (!string.IsNullOrEmpty (costumeName)) {
			nowCostumeName = costumeName;
		}

		if (nowEquip != null) {
			GoeAvatarBodyEx body = nowEquip.bodyScr as GoeAvatarBodyEx;
			if(body){
				
				// When no costume is stored, the body's initCostumeName is stored and used.
				if(string.IsNullOrEmpty(nowCostumeName)){
					nowCostumeName = body.initCostumeName;
				}

				GoeAvatarBodyEx.CostumeInfo info = body.GetCostumeInfo (nowCostumeName);
				// An unknown costume changes nothing, and the queue is not cleared.
				if (info != null) {

					// クリアして呼ぶ.
					nowEquip.ClearCostumeQueue();

					// Steps are queued in array order after the queue was cleared, so the steps of
					// earlier costumes do not remain.
					for (int i = 0; i < info.animationSteps.Length; i++) {
						GoeAvatarBodyEx.CostumeAnimeStep step = info.animationSteps [i];
						nowEquip.SetCostumeColor (
							true, step.rendererIndex, step.sortingOrder, step.targetColor, step.animationTime, step.animationTarget, step.colorAnimationType, step.startTime
						);
					}
				}
			}
		}
	}

	/// <summary>
	/// 衣装をデフォルトに戻す.
	/// </summary>
	public void ResetCostume()
	{
		// Clearing the name makes ChangeCostume fall back to the body's initCostumeName.
		nowCostumeName = string.Empty;
		ChangeCostume ();
	}

	/// <summary>
	/// 現在の衣装名.
	/// </summary>
	public string GetNowCostumeName()
	{
		return nowCostumeName;
	}

	/// <summary>
	/// AvatarのBodyに登録されている衣装の一覧.
	/// </summary>
	public List<string> GetCostumeList()
	{
		// A new list each call; empty when no model is shown or the body is not the extended type.
		List<string> costumeList = new List<string> ();

		if (nowEquip != null) {
			GoeAvatarBodyEx body = nowEquip.bodyScr as GoeAvatarBodyEx;
			if(body != null && body.costumeInfos != null){
				for (int i = 0; i < body.costumeInfos.Length; i++) {
					costumeList.Add (body.costumeInfos [i].costumeName);
				}
			}
		}

		return costumeList;
	}
}
