/*
 * Shows a floating damage, recovery or coin number over a world position, with one pooled digit
 * sprite for each decimal place. Init stores the values and style, lays out the digits through
 * createNumber, then starts a coroutine. startDamage or startCoin runs the position and scale
 * tweens, the optional count-up in startNumberAnimation, a fade, and finally a despawn to the
 * pool. While the flags set by setMovingTween and startFadeOut are on, Update blends the tint and
 * alpha of every digit each frame. The owning NorvaLixDamageManagerGUI places the label on screen
 * from dispWorldPos, and OnDestroy and OnObjectDespawn tell it to drop the label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixDamageGUI : MonoBehaviour
{
    /// <summary>
    /// Picks the digit sprite set in createNumber and the coroutine in Init; UltimatePlayerDamage
    /// uses the PlayerDamage digits.
    /// </summary>
    public enum DamageType
    {
        EnemyDamage,
        PlayerDamage,
        Recovery,
        Coin,
		UltimatePlayerDamage,
    }

    /// <summary>
    /// Picks the movement in setMovingTween. Good and Bad also pick the tint for EnemyDamage, Bad
    /// moves a critical offset downward, and Good adds the extra scale tween in startDamage.
    /// </summary>
    public enum AnimeType
    {
        None,
        Coin,
        Good,
        Bad,
    }

    /// <summary>
    /// Four blocks of ten names, one for each digit 0-9, indexed as block start plus digit: block 0
    /// is EnemyDamage, 1 is PlayerDamage and UltimatePlayerDamage, 2 is Recovery and 3 is Coin. For
    /// example, a PlayerDamage digit 7 uses index 17, img_number_sufdam_7.
    /// </summary>
    private static readonly string[] spriteNames = new string[10 * 4]
   {
		"img_number_givdam_0",
		"img_number_givdam_1",
		"img_number_givdam_2",
		"img_number_givdam_3",
		"img_number_givdam_4",
		"img_number_givdam_5",
		"img_number_givdam_6",
		"img_number_givdam_7",
		"img_number_givdam_8",
		"img_number_givdam_9",
		
		"img_number_sufdam_0",
		"img_number_sufdam_1",
		"img_number_sufdam_2",
		"img_number_sufdam_3",
		"img_number_sufdam_4",
		"img_number_sufdam_5",
		"img_number_sufdam_6",
		"img_number_sufdam_7",
		"img_number_sufdam_8",
		"img_number_sufdam_9",
		
		"img_number_recovery_0",
		"img_number_recovery_1",
		"img_number_recovery_2",
		"img_number_recovery_3",
		"img_number_recovery_4",
		"img_number_recovery_5",
		"img_number_recovery_6",
		"img_number_recovery_7",
		"img_number_recovery_8",
		"img_number_recovery_9",
		
		"img_number_gold_0",
		"img_number_gold_1",
		"img_number_gold_2",
		"img_number_gold_3",
		"img_number_gold_4",
		"img_number_gold_5",
		"img_number_gold_6",
		"img_number_gold_7",
		"img_number_gold_8",
		"img_number_gold_9",
   };

    /// <summary>
    /// Horizontal step between digits before the critical scale is applied, and also the unit used
    /// to centre the row.
    /// </summary>
    private const float POINT_SIZE_X = 25;
    /// <summary>
    /// Vertical shift for critical numbers (negated for Bad), and the start height of the coin
    /// rise.
    /// </summary>
    private const float CRITICAL_OFFSET_Y = 20;

    /// <summary>
    /// Seconds the count-up takes to go from startNumber to endNumber, after its 0.3 s delay.
    /// </summary>
    private const float numberAnimeTime = 0.6f;

    NorvaLixDamageManagerGUI parentManager;
    /// <summary>
    /// World point the manager projects into UI space in every LateUpdate to place this label.
    /// </summary>
    public Vector3 dispWorldPos;
    DamageType damageType;
    AnimeType animeType;

    /// <summary>
    /// Kept apart from animeType because only EnemyDamage gets the Good/Bad tint;
    /// UltimatePlayerDamage moves but stays white.
    /// </summary>
    AnimeType colorAnimeType;
    public float goodDamageMoveDistance = 50.0f;
    public float badDamageMoveDistance = -50.0f;
    public Color goodDamageColor;
    public Color badDamageColor;
    private Color colorAnimationColor = Color.white;
    public float colorAnimationTime = 0.5f;
    private float nowColorAnimationTime;
    private bool colorAnimationFlag = false;

    /// <summary>
    /// Target alpha of the fade. The blend always starts from 1, and startFadeOut sets this to 0.
    /// </summary>
    private float alphaAnimationColor = 1.0f;
    public float alphaAnimationTime = 0.5f;
    private float nowAlphaAnimationTime;
    private bool alphaAnimationFlag = false;

    public TweenPosition upMoveTween;
    public UITweener scaleTweenIn;
    public UITweener scaleTweenOut;
    public UITweener scaleTweenBig;

    public GameObject damageNumberPrefab;
    public Transform damageOffsetTransform;

    private float offsetY;
    private int numberDepth;
    private bool criticalFlag;

    /// <summary>
    /// Digit sprites by decimal place, units first. They are kept between createNumber calls, so a
    /// shorter number only hides the extra ones.
    /// </summary>
    private List<UISprite> numberSprits = new List<UISprite>(10);

    /// <summary>
    /// The count-up runs from startNumber to endNumber; nowNumber is the value drawn now.
    /// </summary>
    private long startNumber;
    private long endNumber;
    private long nowNumber;

    private float numberAnimeNowtime;

    /// <summary>
    /// When set, startDamage and startCoin skip most of their waits, so the label despawns soon
    /// after it appears.
    /// </summary>
    private bool warmupFlag;


    /// <summary>
    /// Unregisters from the manager so its LateUpdate stops placing this label.
    /// </summary>
    private void OnDestroy()
    {
        if (parentManager)
        {
            parentManager.DelDamage(this);
        }
    }

    /// <summary>
    /// Returns every digit sprite to the pool, resets the tint and fade state, and unregisters from
    /// the manager. Because the list is now empty, the next Init spawns fresh digits.
    /// </summary>
    private void OnObjectDespawn(int id)
    {

        for (int i = 0; i < numberSprits.Count; i++)
        {
            BriterenObjectPoolManager.Instance.Despawn(numberSprits[i].gameObject);
        }

        numberSprits.Clear();

        nowColorAnimationTime = 0;
        colorAnimationFlag = false;
        alphaAnimationColor = 1.0f;
        nowAlphaAnimationTime = 0;
        alphaAnimationFlag = false;

        if (parentManager)
        {
            parentManager.DelDamage(this);
        }
    }

    void Update()
    {
        if (colorAnimationFlag)
        {
            nowColorAnimationTime += Time.deltaTime;
            float rate = Mathf.Min(nowColorAnimationTime / colorAnimationTime, 1.0f);
            // Linear mix from white toward the target tint. The sprite's own alpha is kept, so a
            // running fade is not undone.
            Color col = Color.white * (1 - rate) + colorAnimationColor * rate;
            if (rate > 0.999f)
            {
                colorAnimationFlag = false;
            }
            for (int i = 0; i < numberSprits.Count; i++)
            {
                UISprite sp = numberSprits[i];
                if (sp)
                {
                    float alpha = sp.color.a;
                    sp.color = new Color(col.r, col.g, col.b, alpha);
                }
            }
        }

        if (alphaAnimationFlag)
        {
            nowAlphaAnimationTime += Time.deltaTime;
            float rate = Mathf.Min(nowAlphaAnimationTime / alphaAnimationTime, 1.0f);
            // Mix from opaque toward alphaAnimationColor; halfway through a fade to 0 this gives
            // alpha 0.5. The sprite keeps its RGB.
            float col = 1.0f * (1 - rate) + alphaAnimationColor * rate;
            if (rate > 0.999f)
            {
                alphaAnimationFlag = false;
            }
            for (int i = 0; i < numberSprits.Count; i++)
            {
                UISprite sp = numberSprits[i];
                if (sp)
                {
                    Color col2 = sp.color;
                    col2.a = col;
                    sp.color = col2;
                }
            }
        }

    }

    /// <summary>
    /// The warmup flag must be set before this call, because startCoin reads warmupFlag before its
    /// first wait.
    /// </summary>
    public void Init(NorvaLixDamageManagerGUI parent, DamageType dtype, long damage, long attributeDamage, Vector3 wpos, int depth, bool critical, AnimeType animeTypeDamageGUI)
    {
        parentManager = parent;
        dispWorldPos = wpos;
        numberDepth = depth;
        damageType = dtype;
        criticalFlag = critical;

        // Only the magnitude is drawn.
        if (damage < 0)
        {
            damage = -damage;
        }
        // The count-up starts from the damage without its attribute part, floored at 0. For
        // example, damage -120 with attributeDamage 30 counts from 90 to 120; with attributeDamage
        // 0 the two values match and no count-up runs.
        startNumber = System.Math.Max(damage - attributeDamage, 0);
        endNumber = System.Math.Max(damage, 0);

        nowNumber = startNumber;
        numberAnimeNowtime = 0.0f;

        // Resets all blend state, so a pooled label starts white and opaque.
        colorAnimationColor = Color.white;
        nowColorAnimationTime = 0;
        colorAnimationFlag = false;
        alphaAnimationColor = 1.0f;
        nowAlphaAnimationTime = 0;
        alphaAnimationFlag = false;

        animeType = AnimeType.None;
        colorAnimeType = AnimeType.None;
        // EnemyDamage takes the caller's style for both movement and tint, UltimatePlayerDamage
        // takes it for movement only, and Coin always uses the coin rise; PlayerDamage and
        // Recovery stay None.
        switch (damageType)
        {
            case DamageType.EnemyDamage:
                animeType = animeTypeDamageGUI;
                colorAnimeType = animeTypeDamageGUI;
                break;
            case DamageType.UltimatePlayerDamage:
                animeType = animeTypeDamageGUI;
                break;
            case DamageType.Coin:
                animeType = AnimeType.Coin;
                break;
            default:
                break;
        }

        offsetY = 0;
        if (critical)
        {
            switch (animeType)
            {
                case AnimeType.Bad:
                    offsetY = -CRITICAL_OFFSET_Y;
                    break;
                default:
                    offsetY = CRITICAL_OFFSET_Y;
                    break;
            }
        }
        
        //  数値の生成.
        createNumber(nowNumber);

        // Tweens are stopped and scales reset, so nothing left from an earlier use plays before
        // the coroutine restarts them.
        upMoveTween.enabled = false;

        scaleTweenIn.enabled = false;
        scaleTweenOut.enabled = false;
        scaleTweenBig.enabled = false;


        scaleTweenIn.transform.localScale = Vector3.one;
        damageOffsetTransform.localScale = Vector3.one;

        switch (damageType)
        {
            case DamageType.EnemyDamage:
                StartCoroutine(startDamage());
                break;
            case DamageType.PlayerDamage:
                StartCoroutine(startDamage());
                break;
            case DamageType.Recovery:
                StartCoroutine(startDamage());
                break;
            case DamageType.Coin:
                StartCoroutine(startCoin());
                break;
            case DamageType.UltimatePlayerDamage:
                StartCoroutine(startDamage());
                break;
        }
    }

    public void Show(bool sw)
    {
        // Skips SetActive when the object is already in the requested state.
        if (myGameObject.activeSelf == sw)
        {
            return;
        }
        myGameObject.SetActive(sw);
    }

    public void SetWarmupFlag(bool sw)
    {
        warmupFlag = sw;
    }

    /// <summary>
    	/// 数値の生成.
    	/// </summary>
    	/// <param name="damage">Number.</param>
    private void createNumber(long damage)
    {
        // Critical numbers are drawn 25% larger, which also widens the digit spacing to 31.25.
        float scale = 1.0f;

        if (criticalFlag)
        {
            scale = 1.25f;
        }
        int index = 0;
        switch (damageType)
        {
            case DamageType.EnemyDamage:
                index = 10 * 0;
                break;
            case DamageType.PlayerDamage:
            case DamageType.UltimatePlayerDamage:
                index = 10 * 1;
                break;
            case DamageType.Recovery:
				index = 10 * 2;
                break;
            case DamageType.Coin:
				index = 10 * 3;
                break;
        }

        Vector3 basePos = Vector3.zero;
        int figure = 0;
        // Lays out digits from the units place leftward. The do-while draws a single 0 when the
        // value is 0. For 345 at scale 1, 5 sits at x 0, 4 at -25 and 3 at -50.
        do
        {
            long num = damage % 10;

            UISprite sp = null;

            // Reuses the sprite already made for this place; otherwise it spawns one from the pool
            // under damageOffsetTransform at this place's x.
            if (numberSprits.Count > figure)
            {
                sp = numberSprits[figure];
            }
            else
            {
                GameObject obj = BriterenObjectPoolManager.Instance.Spawn(damageNumberPrefab);
                if (obj)
                {
                    sp = obj.GetComponent<UISprite>();
                    Transform trans = obj.transform;
                    Vector3 baseScale = damageNumberPrefab.transform.localScale;
                    trans.parent = damageOffsetTransform;
                    trans.localPosition = basePos;
                    // Scale and position are set only when a sprite is created, so a reused sprite
                    // keeps its earlier size.
                    trans.localScale = baseScale * scale;

                    numberSprits.Add(sp);
                }
            }

            if (sp)
            {
                sp.spriteName = spriteNames[index + num];
                sp.depth = numberDepth;
                // Painted with the target tint and alpha, not the running blend; while a blend is
                // on, Update overwrites this on the next frame.
                sp.color = new Color(colorAnimationColor.r, colorAnimationColor.g, colorAnimationColor.b, alphaAnimationColor);
                if (!sp.enabled)
                {
                    sp.enabled = true;
                }
            }

            figure++;

            damage /= 10;
            basePos.x -= POINT_SIZE_X * scale;
        } while (damage > 0);

        // Places beyond the current digit count are hidden rather than despawned.
        for (int i = figure; i < numberSprits.Count; i++)
        {
            UISprite sp = numberSprits[i];
            if (sp)
            {
                sp.enabled = false;
            }
        }
        // Shifts the row right by half its width to centre it. For 345 at scale 1, x = 25 * 0.5 *
        // 2 = 25, which puts the digits at 25, 0 and -25.
        damageOffsetTransform.localPosition = new Vector3(POINT_SIZE_X * scale * 0.5f * (figure - 1), offsetY, 0);
    }

    /// <summary>
    /// Order: optional count-up, move and tint, scale-in, scale-out, a Good bounce, a 1 s hold,
    /// fade, 0.7 s, despawn. In warmup the two waits are skipped, so despawn follows the scale
    /// tweens with no visible fade.
    /// </summary>
    private IEnumerator startDamage()
    {
        if (startNumber != endNumber)
        {
            StartCoroutine(startNumberAnimation(0.3f));
        }

        setMovingTween();

        scaleTweenIn.Reset();
        scaleTweenIn.Play(true);

        // Waits for the tween's own duration, so changing it in the prefab shifts every later
        // step.
        yield return new WaitForSeconds(scaleTweenIn.duration);

        scaleTweenIn.enabled = false;

        scaleTweenOut.Reset();
        scaleTweenOut.Play(true);

        yield return new WaitForSeconds(scaleTweenOut.duration);

        if (animeType == AnimeType.Good)
        {
            scaleTweenBig.Reset();
            scaleTweenBig.Play(true);
        }

        if (!warmupFlag)
        {
            yield return new WaitForSeconds(1.0f);
        }
        
        startFadeOut();

        if (!warmupFlag)
        {
            yield return new WaitForSeconds(0.7f);
        }

        BriterenObjectPoolManager.Instance.Despawn(myGameObject);
    }

    /// <summary>
    /// Coins get no scale tweens or count-up. They are drawn at 1.5 times size, rise, hold 1 s (0.3
    /// s in warmup), fade and despawn.
    /// </summary>
    private IEnumerator startCoin()
    {
        damageOffsetTransform.localScale = Vector3.one * 1.5f;

        setMovingTween();

        if (!warmupFlag)
        {
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }

        startFadeOut();

        if (!warmupFlag)
        {
            yield return new WaitForSeconds(0.7f);
        }

        BriterenObjectPoolManager.Instance.Despawn(myGameObject);
    }

    /// <summary>
    /// Needs Init to have set animeType and colorAnimeType first.
    /// </summary>
    void setMovingTween()
    {
        if (upMoveTween)
        {
            switch (animeType)
            {
                case AnimeType.Coin:
                    upMoveTween.transform.localPosition = new Vector3(0, CRITICAL_OFFSET_Y, 0);
                    upMoveTween.from = new Vector3(0, CRITICAL_OFFSET_Y, 0);
                    // The coin rises from 20 to 120 in local units.
                    upMoveTween.to = new Vector3(0, 120, 0);
                    upMoveTween.Reset();
                    upMoveTween.Play(true);
                    break;
                case AnimeType.Good:
                    upMoveTween.transform.localPosition = new Vector3(0, 0, 0);
                    upMoveTween.from = new Vector3(0, 0, 0);
                    upMoveTween.to = new Vector3(0, goodDamageMoveDistance, 0);
                    upMoveTween.Reset();
                    upMoveTween.Play(true);
                    break;
                case AnimeType.Bad:
                    upMoveTween.transform.localPosition = new Vector3(0, 0, 0);
                    upMoveTween.from = new Vector3(0, 0, 0);
                    upMoveTween.to = new Vector3(0, badDamageMoveDistance, 0);
                    upMoveTween.Reset();
                    upMoveTween.Play(true);
                    break;
                default:
                    // None has no movement tween; the label stays 70 units up.
                    upMoveTween.transform.localPosition = new Vector3(0, 70, 0);
                    break;
            }
        }

        switch (colorAnimeType)
        {
            case AnimeType.Good:
                colorAnimationColor = goodDamageColor;
                nowColorAnimationTime = 0.0f;
                colorAnimationFlag = true;
                break;
            case AnimeType.Bad:
                colorAnimationColor = badDamageColor;
                nowColorAnimationTime = 0.0f;
                colorAnimationFlag = true;
                break;
            // Any other style stops a running tint blend and resets the target to white.
            default:
                colorAnimationColor = Color.white;
                nowColorAnimationTime = 0.0f;
                colorAnimationFlag = false;
                break;
        }

    }

    /// <summary>
    /// Redraws every frame. For 90 to 120, 0.3 s in gives t = 0.5 and draws 105. The frame on which
    /// the time reaches numberAnimeTime draws endNumber exactly, then the loop ends.
    /// </summary>
    private IEnumerator startNumberAnimation(float delaytime)
    {
        yield return new WaitForSeconds(delaytime);

        while (true)
        {
            numberAnimeNowtime += Time.deltaTime;
            if (numberAnimeNowtime >= numberAnimeTime)
            {
                nowNumber = endNumber;
            }
            else
            {
                float t = numberAnimeNowtime / numberAnimeTime;
                nowNumber = (long)Mathf.Lerp(startNumber, endNumber, t);
            }
            createNumber(nowNumber);
            // Checked after the frame's redraw, so the final value is drawn before the loop stops.
            yield return new WaitForEndOfFrame();

            if (nowNumber == endNumber)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Update then fades all digits from opaque to transparent over alphaAnimationTime.
    /// </summary>
    private void startFadeOut()
    {
        nowAlphaAnimationTime = 0.0f;
        alphaAnimationColor = 0.0f;
        alphaAnimationFlag = true;
    }

    /// <summary>
    /// Set in the prefab: the manager places the label through myTransform, and Show and the
    /// despawns use myGameObject.
    /// </summary>
    public Transform myTransform;
    public GameObject myGameObject;
}
