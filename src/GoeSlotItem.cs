/*
 * Drives one slot reward tile. Init records the item, prepares its icon, frame and count, and
 * starts the startEvent coroutine. That coroutine waits for an optional delay, spins
 * rotationObject through Update, plays a rank-dependent effect and then reveals the item. Premium,
 * event and ENJOY slots take a longer path with a second half turn that shows the flipped face.
 * EndEffect jumps straight to the finished state, while Release stops the sequence, plays a
 * closing scale tween and destroys the object. The start methods set the rotation fields and
 * Update reads them each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//ITEM獲得時にSLOTは回転

public class GoeSlotItem : MonoBehaviour
{
    /// <summary>
    /// Settings used by startRotation for a normal tile; the Plus variants replace them when Init
    /// gets isAdditional true. The speed value is the exponent of the ease-out curve in Update.
    /// </summary>
    public float rotationTime = 3;		//回転時間
    public float rotationTarget = 3600;		//回転角度
    public float rotationSpeed = 2;		//回転勢い
    public float rotationTimePlus = 3;		//回転時間
    public float rotationTargetPlus = 3600;		//回転角度
    public float rotationSpeedPlus = 2;		//回転勢い

    public UISprite frontNazoSprite;		//前スプライト
    public UISprite frontItemSprite;		//前スプライト
    public UISprite frontFrameSprite;
    public UISprite backSprite;				//後スプライト
    public Transform rotationObject;		//回転するオブジェクト
    public UILabel ItemNum;

    private bool rotationFlag = false;
    /// <summary>
    /// Start angle of the Lerp in Update; nothing here assigns it, so it keeps the default 0.
    /// </summary>
    private float rot;
    private float targetRot;
    private float endTime;
    private float nowTime;
    public float eventStartTime;

    public string openSkillAssetPath;
    public string openSkillAssetPath1;
    public string openSkillAssetPath2;
    public string openSkillAssetPath3;
    public string openSkillAssetPath4 = string.Empty;

    public string endRotationSkillName_H = string.Empty;
    public string endRotationSkillName_V = string.Empty;

    public UITweener endScaleTween;

    public int ItemId { get; set; }

    private bool isNew = false;		//NEWかどうか
    public UISprite newSprite;			//NEWアイコン
    public UITweener newTween;			//NEWアイコンアニメーション

    private bool isItemNum = false;
    private int ItemNumNumber = 0;

    public Transform myTransform;
    public BriterenSkillManager2 mySkillManager;
    public BriterenScreenRotationStretch myScreenStretch;

    GoeSlotTypes slotType = GoeSlotTypes.NormalSlot;

    private int itemRank = 0;

    public float destroyTime = 1.0f;

    private bool m_IsAdditional = false;

    /// <summary>
    /// Pooled particle managers removed by DeleteParticle whenever the tile ends early or is
    /// released.
    /// </summary>
    private List<string> m_DeleteParticleNames = new List<string>()
    {
        "Slot_Omake",
        "Slot_Omake_02",
		"Slot_Omake_03",
    };

    public UISprite SubIcon;

    // Use this for initialization
    void Start()
    {
        frontItemSprite.enabled = false;

        frontFrameSprite.enabled = false;

        SubIcon.enabled = false;
        SubIcon.gameObject.transform.localPosition = new Vector3(-63.0f, -63.0f, -1.0f);
        
        GoeIconManager2.Instance.ApplyBackIcon(backSprite);

        // Shows the placeholder face, icon 0, until the sequence reveals the item.
        GoeIconManager2.Instance.ApplyIcon(frontNazoSprite, 0);

        ItemNum.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (rotationFlag == true)
        {
            nowTime += Time.deltaTime;

            // Ease-out progress: with rotationSpeed 2, halfway in time gives 1 - 0.5² = 0.75, so a
            // 3600 target sits at 2700 degrees.
            float per = nowTime / endTime;
            // The end flag is taken before clamping, so a last frame past endTime snaps exactly to
            // targetRot before rotation stops.
            bool end = per >= 1;

            per = Mathf.Clamp01(per);
            per = 1.0f - Mathf.Pow(1.0f - per, rotationSpeed);

            float rotRate = Mathf.Lerp(rot, targetRot, per);
            rotationObject.eulerAngles = new Vector3(0, rotRate, 0);

            if (end == true)
            {
                rotationFlag = false;
            }
        }
    }

    bool IsLongAnimation()
    {
        // True for premium and event slot types, or whenever the current scene's slot type is
        // ENJOY, whatever this tile's type is.
        if (slotType == GoeSlotTypes.PremiumSlot || slotType == GoeSlotTypes.PremiumSlotPlus || slotType == GoeSlotTypes.EventSlot || slotType == GoeSlotTypes.EventSlotPlus ||
            GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skips straight to the finished look, mirroring the end state that startEvent would reach.
    /// </summary>
    public void EndEffect()
    {
        rotationFlag = false;

        mySkillManager.EndSkill();

        DeleteParticle();

        // Stopping by name works because Init starts the coroutine by its name string.
        StopCoroutine("startEvent");

        if (IsLongAnimation())
        {
            frontNazoSprite.enabled = false;
            backSprite.enabled = false;
            frontItemSprite.enabled = true;

            frontFrameSprite.enabled = false;

            SubIcon.gameObject.transform.localPosition = new Vector3(63.0f, -63.0f, 1.0f);
        }
        else
        {
            frontNazoSprite.enabled = false;
            frontItemSprite.enabled = true;
        }

        GoeGenericFunction.Instance.UpdateDressSubParamIcon(ItemId, SubIcon, 1.0f);

        if (isNew)
        {
            newSprite.enabled = true;
            newTween.Play(true);
        }

        if (isItemNum)
        {
            ItemNum.enabled = true;
            ItemNum.text = "×" + ItemNumNumber.ToString();
        }

        if (IsLongAnimation())
        {
            // Long tiles finish at 180 degrees, where the item sprite flipped in Init faces front;
            // others finish at 0.
            rotationObject.eulerAngles =new Vector3(0, 180, 0);
        }
        else
        {
            rotationObject.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    public void Init(int itemId, float stime, bool newFlag, GoeSlotScene.SlotType type)
    {
        Init(itemId, stime, newFlag, type, false);
    }

    public void Init(int itemId, float stime, bool newFlag, GoeSlotScene.SlotType type, bool isAdditional)
    {
        m_IsAdditional = isAdditional;
        // Ids below 1000 get rank 5, which startEvent maps to openSkillAssetPath3 on premium and
        // event slots.
        itemRank = (itemId < 1000) ? 5 : GoeUserStatusManager.Instance.GetItemRank(itemId);
        ItemId = itemId;

        int backGoundId = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "icon");
        GoeIconManager2.Instance.ApplyIcon(frontItemSprite, backGoundId);
        frontItemSprite.enabled = false;

        GoeIconManager2.Instance.ApplyFrameIcon(frontFrameSprite, itemRank);
        frontFrameSprite.enabled = false;

        isNew = newFlag;
        newSprite.enabled = false;

        isItemNum = false;
        ItemNum.enabled = false;

        // 対応するカテゴリーなら数の情報を入れる
        int itemCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "category");
        // Only these categories show a count, read from the "clearance" column and shown as "×N".
        if (itemCategory == 95 ||	// 経験値アイテム
            itemCategory == 94 || 
            itemCategory == 91 || 
            itemCategory == 249)  // コイン
        {
            isItemNum = true;
            ItemNumNumber = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "clearance");
        }

        eventStartTime = stime;

        // The cast between the two enums depends on their members sharing numeric values.
        slotType = (GoeSlotTypes)type;

        // The item face is turned in advance so it reads correctly after the final half turn.
        if (IsLongAnimation())
        {
            // 前後を逆にする
            frontItemSprite.gameObject.transform.Rotate(0.0f, 180.0f, 0.0f);
            SubIcon.gameObject.transform.Rotate(0f, 180f, 0f);
        }


        // Started by name so that EndEffect and Release can stop it by the same string.
        StartCoroutine("startEvent");
    }


    private IEnumerator startEvent()
    {
        // Delays of 0.01 seconds or less start at once, without waiting a frame.
        if (eventStartTime > 0.01f)
        {
            yield return new WaitForSeconds(eventStartTime);
        }
        // 回転開始
        startRotation();

        // エフェクト
        string skillPath = openSkillAssetPath;
        // アイテムのレア度による
        switch (slotType)
        {
            case GoeSlotTypes.PremiumSlot:
            case GoeSlotTypes.PremiumSlotPlus:
            case GoeSlotTypes.EventSlot:
            case GoeSlotTypes.EventSlotPlus:
                {
                    // An additional tile overrides rank. Rank 2 maps to path1, 3 to path2, and 4
                    // or higher to path3. Ranks 0 and 1 keep openSkillAssetPath.
                    if (m_IsAdditional == true)
                    {
                        skillPath = openSkillAssetPath4;
                    }
                    else if (itemRank == 2)
                    {
                        skillPath = openSkillAssetPath1;
                    }
                    else if (itemRank == 3)
                    {
                        skillPath = openSkillAssetPath2;
                    }
                    else if (4 <= itemRank)
                    {
                        skillPath = openSkillAssetPath3;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        if (mySkillManager && !string.IsNullOrEmpty(skillPath))
        {
            mySkillManager.ExecParallelAssetSkill(skillPath);
        }
        // endTime here comes from startRotation; with rotationTime 3 this waits 1.8 s, so the
        // reveal begins while the tile is still spinning.
        yield return new WaitForSeconds(endTime * 0.6f);

        if (IsLongAnimation())
        {
            frontNazoSprite.enabled = false;
            yield return new WaitForSeconds(0.2f);
            frontFrameSprite.enabled = true;

            yield return new WaitForSeconds(2.05f);

            // 裏を表示する
            startFinalRotation();

            // startFinalRotation set endTime to 0.75, so this wait and the next last 0.375 s each.
            yield return new WaitForSeconds(endTime * 0.5f);

            if (m_IsAdditional == true)
            {
                // swipe演出用エフェクトを表示する
                GoEndRotationSkill();
            }

            // Swaps to the item face midway through the final half turn.
            backSprite.enabled = false;
            frontItemSprite.enabled = true;
            frontFrameSprite.enabled = false;

            GoeGenericFunction.Instance.UpdateDressSubParamIcon(ItemId, SubIcon, 1.0f);
            SubIcon.gameObject.transform.localPosition = new Vector3(63.0f, -63.0f, 1.0f);

            yield return new WaitForSeconds(endTime * 0.5f);
        }
        else
        {
            frontNazoSprite.enabled = false;
            frontItemSprite.enabled = true;

            GoeGenericFunction.Instance.UpdateDressSubParamIcon(ItemId, SubIcon, 1.0f);

            // Short tiles reveal at once and wait 0.3 s before the badges.
            yield return new WaitForSeconds(0.3f);
        }


        // The NEW badge and count are shown only after the reveal in either path.
        if (isNew)
        {
            newSprite.enabled = true;
            newTween.Play(true);
        }
        if (isItemNum)
        {
            ItemNum.enabled = true;
            ItemNum.text = "×" + ItemNumNumber.ToString();
        }
    }

    void startRotation()
    {
        if (rotationObject == null)
        {
            return;
        }

        rotationFlag = true;

        // gameobjectの回転をUpdate使って処理
        targetRot = (m_IsAdditional == true) ? rotationTargetPlus : rotationTarget;
        endTime = (m_IsAdditional == true) ? rotationTimePlus : rotationTime;
        nowTime = 0;
        // Writes into the shared rotationSpeed field, which startFinalRotation also overwrites
        // with 1.
        rotationSpeed = (m_IsAdditional == true) ? rotationSpeedPlus : rotationSpeed;
    }

    void startFinalRotation()
    {
        if (rotationObject == null)
        {
            return;
        }
        rotationFlag = true;

        // Lerps from rot to 180. After a 3600 spin, ten full turns, the tile faces 0 again, so
        // this is a linear half turn over 0.75 s.
        targetRot = 180;
        endTime = 0.75f;
        nowTime = 0;
        rotationSpeed = 1;
    }

    public void Release()
    {
        DeleteParticle();

        // Stopped first so a running reveal cannot keep changing sprites on an object about to be
        // destroyed.
        StopCoroutine("startEvent");
        StartCoroutine("endEvent");
    }

    private IEnumerator endEvent()
    {
        // Without a tween the object is destroyed on the coroutine's first step.
        if (endScaleTween)
        {
            endScaleTween.Play(true);


            // Waits 0.1 s past the tween length so the scale-out finishes before destruction.
            yield return new WaitForSeconds(endScaleTween.duration + 0.1f);
        }

        // 終了 破棄
        Destroy(gameObject);
    }

    void GoEndRotationSkill()
    {
        if (mySkillManager == null)
        {
            return;
        }

        // Chooses the horizontal or vertical effect to match the current screen orientation; an
        // empty name plays nothing.
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            if (!string.IsNullOrEmpty(endRotationSkillName_H))
            {
                mySkillManager.ExecParallelAssetSkill(endRotationSkillName_H);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(endRotationSkillName_V))
            {
                mySkillManager.ExecParallelAssetSkill(endRotationSkillName_V);
            }
        }
    }

    void DeleteParticle()
    {
        for (int i = 0; i < m_DeleteParticleNames.Count; i++ )
        {
            if (string.IsNullOrEmpty(m_DeleteParticleNames[i]))
            {
                continue;
            }
            // Removal is skipped when no pool instance exists.
            if (GoeSkillPoolManager.Instance != null)
            {
                GoeSkillPoolManager.Instance.RemoveParticleManager(m_DeleteParticleNames[i], GoeSkillPoolManager.ParticleStopMode.Delete);
            }
        }
    }

}
