/*
 * Plays the item upgrade animation. The caller runs Init with an item id and one-based new and old
 * levels; Init stores them zero-based, checks the required scene references, shows the mask, locks
 * rotation and starts the startEvent coroutine. startEvent fills the icon, name, level labels,
 * stars and stat panel from the item table, then steps through timed effects: the message, the
 * icon, the stars, the rank flash, the rank skill, the info panel, the icon move and the level
 * swap. A tap after the first half second stops that sequence and runs enbdEvent, which plays the
 * exit tween, sends the finish message and, with auto delete on, calls Release to unlock rotation
 * and destroy the object. Setup errors take the same finish-and-release path.
 */
using UnityEngine;
using System.Collections;

public class GoeUpgradePerform : MonoBehaviour
{
    /// <summary>
    /// Chooses the colour of the princess accessory power labels: 0 gives the first colour and any
    /// other value the second.
    /// </summary>
    private int PrincessAccseNo;

    [SerializeField]
    public UITweener messageTweener;

    [SerializeField]
    public UITweener itemIconTweener;

    [SerializeField]
    public UITweener endMoveTweener;

    [SerializeField]
    public string labelSkillAssetPath = null;

    [SerializeField]
    public UISprite messageSprite;

    [SerializeField]
    public GameObject MaskObject;

    [SerializeField]
    public UITweener MaskObjectTween;
    [SerializeField]
    public UISprite itemIconSprite;

    [SerializeField]
    public UILabel itemNameLabel;

    [SerializeField]
    public UILabel itemNewLevelLabel;

    [SerializeField]
    public UILabel itemOldLevelLabel;

    [SerializeField]
    public UITweener tweenNewLevelLabel;

    [SerializeField]
    public UITweener tweenOldLevelLabel;

    [SerializeField]
    //専用武器用ステータス
    public UISprite subParamIcon;
    
    [SerializeField]
    public GameObject[] starObjects;

    [SerializeField]
    public float starPopInterval_s;

    [SerializeField]
    public int starDistance;

    [SerializeField]
    public string starSkillAssetPath = null;

    [SerializeField]
    public GameObject infoObject;

    [SerializeField]
    public UITweener infoObjectTween;

    [SerializeField]
    public GoeUpgradePerformIconMove iconMoveObject;

    [SerializeField]
    public GoeUpgradePerformIconMove subMoveObject;

    [SerializeField]
    public GameObject playerItemInfoNewObject;

    [SerializeField]
    public GameObject playerItemInfoOldObject;

    [SerializeField]
    public GameObject princessItemInfoNewObject;

    [SerializeField]
    public GameObject princessItemInfoOldObject;

    [SerializeField]
    public GameObject supporterItemInfoNewObject;

    [SerializeField]
    public GameObject supporterItemInfoOldObject;

    [SerializeField]
    //以下はプリンセスドレスの場合、アクセサリーのように同じ項目が表示される
    public GameObject princessEXPItemInfoNewObject;

    [SerializeField]
    public GameObject princessEXPItemInfoOldObject;

    [SerializeField]
    public GameObject princessParamItemInfoNewObject;

    [SerializeField]
    public GameObject princessParamItemInfoOldObject;

    [SerializeField]
    public GameObject princessSkillCountInfoNewObject;

    [SerializeField]
    public GameObject princessSkillCountInfoOldObject;

    [SerializeField]
    public UILabel labelPlayerNewExp;

    [SerializeField]
    public UILabel labelPlayerOldExp;

    [SerializeField]
    public UILabel labelPlayerNewPower;

    [SerializeField]
    public UILabel labelPlayerOldPower;

    [SerializeField]
    public UISprite spritePlayerNewPower;

    [SerializeField]
    public UISprite spritePlayerOldPower;

    [SerializeField]
    public string powerSpriteName;

    [SerializeField]
    public string heartSpriteName;

    [SerializeField]
    public UILabel labelPrincessNewExp;

    [SerializeField]
    public UILabel labelPrincessOldExp;

    [SerializeField]
    public UILabel labelPrincessNewPower;

    [SerializeField]
    public UILabel labelPrincessOldPower;

    [SerializeField]
    public UILabel labelSupporterNewExp;

    [SerializeField]
    public UILabel labelSupporterOldExp;

    [SerializeField]
    public UILabel labelSupporterNewPower;

    [SerializeField]
    public UILabel labelSupporterOldPower;

    [SerializeField]
    public UILabel labelSupporterNewHP;

    [SerializeField]
    public UILabel labelSupporterOldHP;

    [SerializeField]
    public UILabel labelOldPrincessSkillCount;

    [SerializeField]
    public UILabel labelNewPrincessSkillCount;

    [SerializeField]
    public GoePrincessParam PrincessParamDressNew;

    [SerializeField]
    public GoePrincessParam PrincessParamDressOld;

    [SerializeField]
    public string[] rankSkillAssetPath;

    [SerializeField]
    public BriterenSkillManager2 rankSkillManager;

    [SerializeField]
    public string soundEndAssetPath;

    [SerializeField]
    public float soundEndVolume = 1.0f;

    [SerializeField]
    public GameObject eventReceiver;

    [SerializeField]
    public string callWhenFinished;

    [SerializeField]
    public bool debugPlayAutoDelete;

    [SerializeField]
    public int debugPlayItemId;

    /// <summary>
    /// Gauge shown against the old level's exp requirement for supporters. SettingSupporter reads
    /// it during Init, so the caller must set it before calling Init.
    /// </summary>
    public int OldLevelGage;

    /// <summary>
    /// startEvent reads row Rank, entries 0 through Rank, and subtracts one from each entry to get
    /// a starObjects index. Entries past Rank are never read.
    /// </summary>
    private byte[,] starPopOrder = new byte[,]
    {
        {1, 0, 0, 0, 0, 0, 0, 0},
        {1, 2, 0, 0, 0, 0, 0, 0},
        {2, 1, 3, 0, 0, 0, 0, 0},
        {2, 3, 1, 4, 0, 0, 0, 0},
        {3, 2, 4, 1, 5, 0, 0, 0},
        {3, 4, 2, 5, 1, 6, 0, 0},
        {4, 3, 5, 2, 6, 1, 7, 0},
        {4, 5, 3, 6, 2, 7, 1, 8}
    };

    public UILabel[] EXPTitle;

    public UISprite[] StarSprite;

    public GoeRank8StarFlash[] Rank8StarFlash;

    private int ItemId { get; set; }

    /// <summary>
    /// Stored zero-based, because Init subtracts one. These values are used both in table column
    /// names and in label text.
    /// </summary>
    private int NewLv { get; set; }

    private int OldLv { get; set; }

    private int Category { get; set; }

    private int Rank { get; set; }

    /// <summary>
    /// Set by Init and cleared by FinishPerform; IsPlay reports it.
    /// </summary>
    private bool PlayFlag { get; set; }

    private bool AutoDeleteFlag { get; set; }

    /// <summary>
    /// Becomes true half a second into startEvent and is cleared by the first tap, so a performance
    /// can be skipped only once.
    /// </summary>
    private bool EnableTap { get; set; }

    private void OnEnable()
    {
        // The handler is attached while the object is enabled and removed in OnDisable, so the
        // static event doesn't call a disabled or destroyed performer.
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
    }

    private void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
    }

    private void Awake()
    {
        ItemId = 0;
        NewLv = 0;
        OldLv = 0;
        Category = 0;
        Rank = 0;
        PlayFlag = false;
        AutoDeleteFlag = false;
    }

    /// <summary>
    /// Returns false if a required reference is missing; ErrorProcess has then already sent the
    /// finish message and destroyed the object, so the caller must not use it. For example, newLv 3
    /// and oldLv 2 become NewLv 2 and OldLv 1.
    /// </summary>
    public bool Init(int itemId, int newLv, int oldLv, bool autoDelete,int _PrincessAccseNo)
    {
        ItemId = itemId;
        NewLv = newLv - 1;
        OldLv = oldLv - 1;
        PrincessAccseNo = _PrincessAccseNo;
        if (!ErrorCheck())
        {
            ErrorProcess();
            return false;
        }
        AutoDeleteFlag = autoDelete;
        PlayFlag = true;

        // The mask and rotation lock stay on until Release, and Release is also where they are
        // undone when the performance fails.
        RestrictionControll(true);
        StartPerform();

        return true;
    }

    public void Release()
    {
        // Rotation is unlocked first. The flash loop and every flash are then stopped before the
        // object is destroyed as the last step.
        RestrictionControll(false);

        //最後にデストロイするようにした
        StopCoroutine("loopstartRank8FlashEfefct");
        for (int i = 0; i < Rank8StarFlash.Length; i++)
        {
            Rank8StarFlash[i].StopFlashEffect();
            Rank8StarFlash[i].StopFadeEffect();
        }

        Destroy(gameObject);
        
    }

    /// <summary>
    /// The named method is called by SendMessage on go, with this component as its argument.
    /// </summary>
    public void SetFinishEventReceiver(GameObject go, string callMethodName)
    {
        eventReceiver = go;
        callWhenFinished = callMethodName;
    }

    public bool IsPlay()
    {
        return PlayFlag;
    }

    /// <summary>
    /// Init and Release call this as a pair: true shows the blocking mask and locks rotation, and
    /// false undoes both.
    /// </summary>
    private void RestrictionControll(bool flag)
    {
        if (flag)
        {
            MaskObject.active = true;
            GoeSceneManager.Instance.LockScreenRotation();
        }
        else
        {
            MaskObject.active = false;
            GoeSceneManager.Instance.UnlockScreenRotation();
        }
    }

    private bool StartPerform()
    {
        // Every tween is snapped back to its start value first, so the first frame doesn't show
        // the previous run's end state.
        ReSetTweener();
        // Started by name so that inputTouchDownEvent can stop it with StopCoroutine(string).
        StartCoroutine("startEvent");
        return true;
    }

    private void FinishPerform()
    {
        PlayFlag = false;

        //コールバック
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            // DontRequireReceiver means that if the receiver lacks the method, the call is skipped
            // without an error.
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    private IEnumerator startEvent()
    {
        // SettingStart fills every label and also sets Rank and Category, which the rest of this
        // coroutine depends on. An unknown item id ends the performance here.
        if (!SettingStart(ItemId, NewLv, OldLv))
        {
            ErrorProcess();
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        // Taps during the first half second are ignored; from here on a tap skips to enbdEvent.
        EnableTap = true;

        TopMessagePerformStart(ItemId);

        yield return new WaitForSeconds(0.7f);

        itemIconTweener.Play(true);

        GoeGenericFunction.Instance.UpdateRankStarSpriteIconBig(Rank, StarSprite);

        byte index = 0;
        // Rank is zero-based, so Rank + 1 stars pop, one every starPopInterval_s. For example,
        // Rank 2 pops three stars in the order given by row 2 of starPopOrder.
        while (index <= Rank)
        {
            StarPerformStart((byte)(starPopOrder[Rank, index] - 1));
            yield return new WaitForSeconds(starPopInterval_s);
            ++index;
        }
        
        yield return new WaitForSeconds(0.3f);

        
        // The flash loop is its own coroutine, so a tap that stops startEvent leaves it running
        // until Release.
        if (GoeGenericFunction.Instance.CheckItemRankIsOver8(ItemId))
        {
            startRank8FlashEfefct();
        }

        // The rank skill and its extra one-second wait happen only when a skill manager is
        // assigned and this rank has a non-empty asset path.
        if (rankSkillManager && !string.IsNullOrEmpty(rankSkillAssetPath[Rank]))
        {
            rankSkillManager.ExecParallelAssetSkill(rankSkillAssetPath[Rank]);
            yield return new WaitForSeconds(1.0f);
        }

        infoObject.SetActive(true);

        // Category 98 and the princess accessory categories use the princess panel and supporters
        // use theirs. Every other category, 97 included, uses the player panel, which both
        // SettingAccessary and SettingWeapon fill.
        if (Category == 98 || GoeGenericFunction.Instance.CheckPrinncessAccseCategory(Category))
        {
            //96アクセサリは新しい方式のダイアログになったので、アクセサリーは別に行かない
            ActivePrincessItemInfo();
        }
        else if (isSupporter(Category))
        {
            ActiveSupporterItemInfo();       
        }
        else
        {
            ActivePlayerItemInfo();
        }

        infoObjectTween.Play(true);

        yield return new WaitForSeconds(0.3f);


        iconMoveObject.Play();



        yield return new WaitForSeconds(0.5f);

        //Lvの移動を行う
        itemNewLevelLabel.enabled = true;
        // The new level label was hidden in SettingItemIcon and is turned on just before both
        // level tweens start.
        tweenNewLevelLabel.Play(true);
        tweenOldLevelLabel.Play(true);
    }


    private void startRank8FlashEfefct()
    {
        StartCoroutine("loopstartRank8FlashEfefct");
    }

    /// <summary>
    /// Each pass starts every flash 0.05 seconds apart and waits for that to finish, holds for 2
    /// seconds, then stops them all. With four entries, one pass lasts 0.2 + 2 = 2.2 seconds. The
    /// loop never ends by itself; Release stops it by name.
    /// </summary>
    private IEnumerator loopstartRank8FlashEfefct()
    {
        while (true)
        {
            yield return StartCoroutine(startRank8FlashEfefctFunction());

            yield return new WaitForSeconds(2.0f);

            for (int i = 0; i < Rank8StarFlash.Length; i++)
            {
                Rank8StarFlash[i].StopFlashEffect();
                Rank8StarFlash[i].StopFadeEffect();
            }
        }
    }

    private IEnumerator startRank8FlashEfefctFunction()
    {
        // Each flash and fade is started in turn, so the effect ripples across the array in index
        // order.
        for (int i = 0; i < Rank8StarFlash.Length; i++)
        {
            Rank8StarFlash[i].StartFlashEffect();
            Rank8StarFlash[i].StartFadeEffect();
            yield return new WaitForSeconds(0.05f);
        }

    }

    /// <summary>
    /// Started by inputTouchDownEvent. It plays the exit move, runs the mask tween backwards and
    /// waits 0.6 seconds for both before reporting the finish. Without auto delete the object stays
    /// alive, and the caller must call Release itself.
    /// </summary>
    private IEnumerator enbdEvent()
    {
        endMoveTweener.Play(true);

        if (MaskObjectTween != null)
        {
            MaskObjectTween.Play(false);
        }

        yield return new WaitForSeconds(0.6f);

        FinishPerform();

        if(AutoDeleteFlag)
        {
            Release();
        }
    }

    /// <summary>
    /// The icon, name and rank keep their defaults (0, empty string, the previous Rank) when their
    /// column is missing. Power and exp come from columns named by the zero-based level; for
    /// example, newLv 2 reads power_lv2 and expball_lv2.
    /// </summary>
    private bool SettingStart(int itemId, int newLv, int oldLV)
    {
        GoeTableData itemDataTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
        if(!itemDataTable.ContainsId(itemId))
        {
            GoeLogManager.Instance.LogError("ItemDataError");
            return false;
        }

        int iconId = 0;
        if (itemDataTable.ContainsKey("icon"))
        {
            iconId = itemDataTable.GetIntFromId(itemId, "icon");
        }

        string itemName = string.Empty;
        if (itemDataTable.ContainsKey("text"))
        {
          
            int textId = itemDataTable.GetIntFromId(itemId, "text");
            itemName = GoeDataTableManager.Instance.GetText(textId);
        }

        //ランク取得
        if (itemDataTable.ContainsKey("rank"))
        {
            Rank = itemDataTable.GetIntFromId(itemId, "rank");
        }

        //ステータス(INFO)
        //カテゴリ
        Category = itemDataTable.GetIntFromId(itemId, "category");
        
        // Category is set before these calls because SettingItemIcon branches on isSupporter.
        SettingTopMessage(itemId);
        SettingItemIcon(iconId, itemName, newLv, oldLV);
        SettingStar(Rank);

        //サポーター
        if (isSupporter(Category))
        {
            // Supporters skip the per-level columns, since SettingSupporter reads its own table.
            SettingItemInfo(itemId, Category, 0, 0, 0, 0);
        }
            //カテゴリが不正な場合、処理を抜ける（念のため）
        else if (itemDataTable.ContainsKey("category") &&
            itemDataTable.ContainsKey("power_lv" + newLv.ToString()) &&
            itemDataTable.ContainsKey("power_lv" + oldLV.ToString()) &&
            itemDataTable.ContainsKey("expball_lv" + newLv.ToString()) &&
            itemDataTable.ContainsKey("expball_lv" + oldLV.ToString())
            )
        {
            // If any of the four level columns is missing, this block is skipped and
            // SettingItemInfo never runs, so the stat labels keep their scene values.
            int newPower = itemDataTable.GetIntFromId(itemId, "power_lv" + newLv.ToString());
            int oldPower = itemDataTable.GetIntFromId(itemId, "power_lv" + oldLV.ToString());
            int newExpball = itemDataTable.GetIntFromId(itemId, "expball_lv" + newLv.ToString());
            int oldExpball = itemDataTable.GetIntFromId(itemId, "expball_lv" + oldLV.ToString());
            SettingItemInfo(itemId, Category, newPower, oldPower, newExpball, oldExpball);
        }

        // All EXPTitle entries get the same caption, and the caption depends only on whether the
        // item is a supporter.
        for( int i = 0; i < EXPTitle.Length; i ++ )
        {
            if( isSupporter( Category ) )
            {
                EXPTitle[i].text = GoeDataTableManager.Instance.GetText( 2017016 );
            }
            else
            {
                EXPTitle[i].text = GoeDataTableManager.Instance.GetText( 2090045 );
            }
        }
        // Once the item id is found the result is always true; missing columns never cause a
        // failure.
        return true;
    }

    //サポーターかどうか取得
    private bool isSupporter(int _Category)
    {
        // This tests the Category property, not the parameter, so Category must already be set, as
        // SettingStart does before any call.
        if( GoeGenericFunction.Instance.SupporterCategoryCheck( Category ) )
        {
            return true;
        }
        return false;
    }

    private void SettingTopMessage(int itemId)
    {
        // Only re-enables the message sprite; the message animation itself starts later in
        // TopMessagePerformStart.
        messageSprite.enabled = true;
    }


    private void SettingItemIcon(int iconId, string itemName, int newLv, int OldLv)
    {
        // Sets the label text first, because GetLabelEndPosition measures that text to place the
        // level labels.
        itemNameLabel.text = itemName;

        GoeIconManager2.Instance.ApplyIcon(itemIconSprite, iconId);

        //専用武器用ステータス
        GoeGenericFunction.Instance.UpdateDressSubParamIcon(ItemId, subParamIcon, 1.895f);

        // Places the level labels just past the name. With printed width 100 and x scale 2, the
        // end position is 100*2*0.5+2 = 102. The name label moves to -2, and the level labels go
        // to 102-2 = 100, or 140 for supporters, who get 40 extra for their prefix text.
        float labelPositionX = GetLabelEndPosition(itemNameLabel, itemName);
        
        SetItemLabelPosition(itemNameLabel, -itemNameLabel.transform.localScale.x);

        //フォントのサイズが半分のため、変数によって位置を調整
        labelPositionX -= itemNameLabel.transform.localScale.x;

        //サポーター
        if (isSupporter(Category))
        {
            labelPositionX += 40;
        }

        SetItemLabelPosition(itemNewLevelLabel, labelPositionX);
        SetItemLabelPosition(itemOldLevelLabel, labelPositionX);

        //サポーターは管理番号
        //それ以外はレベル順
        if (isSupporter(Category))
        {
            //サポーターの場合は"管理番号"を入れたい
            itemNewLevelLabel.text += GoeDataTableManager.Instance.GetText(2017106) + NewLv.ToString();
            itemOldLevelLabel.text += GoeDataTableManager.Instance.GetText(2017106) + OldLv.ToString();
        }
        else
        {
            //新レベルと旧レベルを表示
            itemNewLevelLabel.text += "+" + NewLv.ToString();
            itemOldLevelLabel.text += "+" + OldLv.ToString();        
        }

        //Levelは隠しておく
        itemNewLevelLabel.enabled = false;

    }

    private float GetLabelEndPosition(UILabel label, string text)
    {
        Vector2 printsize = label.font.CalculatePrintedSize(text, false, UIFont.SymbolStyle.Uncolored);
        // The scale is taken from itemNameLabel whichever label is passed; the only caller passes
        // itemNameLabel.
        float offset = printsize.x * itemNameLabel.transform.localScale.x * 0.5f + itemNameLabel.transform.localScale.x;

        return offset;
    }

    private void SetItemLabelPosition(UILabel label, float positionX)
    {
        Vector3 position = label.transform.localPosition;
        // Only x changes; y and z keep their scene values.
        label.transform.localPosition = new Vector3(positionX, position.y, position.z);
    }


    private void SettingStar(int rank)
    {
        // Lays out Rank + 1 stars centred on zero at starDistance spacing and hides the rest. With
        // starDistance 40 and rank 2 the start is -40, so the stars sit at -40, 0 and 40. The int
        // cast truncates: distance 25 and rank 1 give -12 and 13.
        int offsetPositionX = (int)(-starDistance * rank / 2.0f);
        for (byte index = 0; index < starObjects.Length; ++index)
        {
            GameObject starObject = starObjects[index];
            if (index <= rank)
            {
                EnableStar(starObject, offsetPositionX);
                offsetPositionX += starDistance;
            }
            else
            {
                DisableStar(starObject);
            }
        }
    }

    private void EnableStar (GameObject starObject, int xPosition)
    {
        starObject.transform.localPosition = new Vector3(xPosition, starObject.transform.localPosition.y, starObject.transform.localPosition.z);
        starObject.SetActive(true);
    }

    private void DisableStar(GameObject starObject)
    {
        starObject.SetActive(false);
    }

    private void SettingItemInfo(int itemId, int category, int newPower, int oldPower, int newExp, int oldExp)
    {
        // The info panel stays hidden until startEvent turns it on after the stars. The supporter
        // branch ignores the zeros passed in.
        infoObject.SetActive(false);

        if (isSupporter(Category))
        {
            SettingSupporter();
        }
        else if(category == 98 || GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
        {
            SettingPrincess(itemId, newPower, oldPower, newExp, oldExp, category);
        }
        else if(category == 97)
        {
            SettingAccessary(itemId, newPower, oldPower, newExp, oldExp);
        }
        else
        {
            SettingWeapon(itemId, newPower, oldPower, newExp, oldExp);
        }
    }

    /// <summary>
    /// Returns before touching any label if the item has no row in the princess table, which leaves
    /// the exp labels unset as well.
    /// </summary>
    private void SettingPrincess(int itemId, int newPower, int oldPower, int newExp, int oldExp, int category)
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
        if (!tableData.ContainsId(itemId))
        {
            GoeLogManager.Instance.LogError("PrincessDataError");
            return;
        }

        if(category == 98)
        {

            // For category 98, both dress parameter panels are filled, for the new and the old
            // level. The skill-count labels show counts only when CheckItemRankIsOver8 passes, and
            // fixed text otherwise.
            GoeGenericFunction.Instance.SetDressParamater(itemId, NewLv, 
                PrincessParamDressNew.MainIcon,
                PrincessParamDressNew.SubIcon,
                PrincessParamDressNew.MainLabel,
                PrincessParamDressNew.SubLabel);

            GoeGenericFunction.Instance.SetDressParamater(itemId,OldLv,
                PrincessParamDressOld.MainIcon,
                PrincessParamDressOld.SubIcon,
                PrincessParamDressOld.MainLabel,
                PrincessParamDressOld.SubLabel);
            
            if( GoeGenericFunction.Instance.CheckItemRankIsOver8( itemId ) )
            {
                labelOldPrincessSkillCount.text = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(itemId, OldLv).ToString();
                labelNewPrincessSkillCount.text = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(itemId, NewLv).ToString();
            }
            else
            {
                labelOldPrincessSkillCount.text = GoeDataTableManager.Instance.GetText( 4000052 );
                labelNewPrincessSkillCount.text = GoeDataTableManager.Instance.GetText( 4000052 );
            }
        }
        else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
        {

            // Both power labels get the same colour, chosen by PrincessAccseNo.
            if( PrincessAccseNo == 0)
            {
                labelPrincessNewPower.color = new Color(0.97f, 0.49f, 0.6f, 1.0f);
            }
            else
            {
                labelPrincessNewPower.color = new Color(0.77f, 0.57f, 0.82f, 1.0f);
            }

            if( PrincessAccseNo == 0)
            {
                labelPrincessOldPower.color = new Color(0.97f, 0.49f, 0.6f, 1.0f);
            }
            else
            {
                labelPrincessOldPower.color = new Color(0.77f, 0.57f, 0.82f, 1.0f);
            }
            // Without a param_text column, the power labels keep their current text.
            if (tableData.ContainsKey("param_text"))
            {
                string textString = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(itemId, "param_text"));
                // A power of zero or below shows fixed text. Otherwise %d in the template is
                // replaced, so a template ending in %d with power 5 ends in 5.
                if (newPower > 0)
                {
                    labelPrincessNewPower.text = textString.Replace("%d", newPower.ToString());
                }
                else
                {
                    labelPrincessNewPower.text = GoeDataTableManager.Instance.GetText(4000052);
                }

                if (oldPower > 0)
                {
                    labelPrincessOldPower.text = textString.Replace("%d", oldPower.ToString());
                }
                else
                {
                    labelPrincessOldPower.text = GoeDataTableManager.Instance.GetText(4000052);
                }
            }
        }

        //ボトム情報
        labelPrincessNewExp.text = "0/" + newExp.ToString();
        // The old gauge is shown full and the new one empty; with oldExp 30 and newExp 45 the
        // labels read 30/30 and 0/45. The accessory and weapon fillers follow the same pattern.
        labelPrincessOldExp.text = oldExp.ToString() + "/" + oldExp.ToString();
    }

    private void SettingAccessary(int itemId, int newPower, int oldPower, int newExp, int oldExp)
    {
        //HPはデフォルトで"+"
        labelPlayerNewPower.text = "+" + newPower.ToString();
        // The labels are the same as in SettingWeapon; only the icon differs, heartSpriteName
        // instead of powerSpriteName.
        labelPlayerOldPower.text = "+" + oldPower.ToString();
        labelPlayerNewExp.text = "0/" + newExp.ToString();
        labelPlayerOldExp.text = oldExp.ToString() + "/" + oldExp.ToString();

        spritePlayerNewPower.spriteName = heartSpriteName;
        spritePlayerOldPower.spriteName = heartSpriteName;
    }

    private void SettingWeapon(int itemId, int newPower, int oldPower, int newExp, int oldExp)
    {
        //Powerはデフォルトで"+"
        labelPlayerNewPower.text = "+" + newPower.ToString();
        labelPlayerOldPower.text = "+" + oldPower.ToString();
        labelPlayerNewExp.text = "0/" + newExp.ToString();
        labelPlayerOldExp.text = oldExp.ToString() + "/" + oldExp.ToString();

        // The weapon path shares the player labels with accessories and differs only in this
        // sprite.
        spritePlayerNewPower.spriteName = powerSpriteName;
        spritePlayerOldPower.spriteName = powerSpriteName;
    }

    /// <summary>
    /// Unlike the other fillers, this one reads the player's stored gauge for the new level and
    /// OldLevelGage for the old one, and it ignores the level columns of the item table.
    /// </summary>
    private void SettingSupporter()
    {
        //サポーター
        //強化後アイテムから攻撃力と体力、体力から最大経験値を計算
        GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(ItemId);

        GoeTableData supporterTable = GoeDataTableManager.Instance.GetTableData("supporter_data");

        //現在の経験値、攻撃力が何かわかっていないので新旧の経験値、攻撃力を取得する
        int itemCapacityID = GoeDataTableManager.Instance.GetSupporterDataID(ItemId, NewLv);
        // These are row ids in supporter_data for the new and old zero-based levels; each row's
        // exp column gives that level's requirement.
        int baseCapacityID = GoeDataTableManager.Instance.GetSupporterDataID(ItemId, OldLv);
        //サポーターの能力を取得
        //サポーター新
        labelSupporterNewPower.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ItemId,NewLv,true,true).ToString();

        labelSupporterNewHP.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ItemId,NewLv,false,true).ToString();
        labelSupporterOldPower.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ItemId,OldLv,true,true).ToString();
        labelSupporterOldHP.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ItemId,OldLv,false,true).ToString();

        //ボトム情報
        int newNeedExp = supporterTable.GetIntFromId(itemCapacityID, "exp");
        int oldNeedExp = supporterTable.GetIntFromId(baseCapacityID, "exp");

        // A requirement of zero or below shows -/-; otherwise, for example, gauge 12 with a
        // requirement of 50 shows 12/50.
        if (newNeedExp <= 0)
        {
            labelSupporterNewExp.text = "-/-";
        }
        else
        {
            labelSupporterNewExp.text = itemInfo.itemGage.ToString() + "/" + newNeedExp.ToString();
        }

        //3.oldExpは渡されたものに置き換える。
        if (oldNeedExp <= 0)
        {
            labelSupporterOldExp.text = "-/-";
        }
        else
        {
            labelSupporterOldExp.text = OldLevelGage.ToString() + "/" + oldNeedExp.ToString();
        }
    }

    private void ActivePrincessItemInfo()
    {
        playerItemInfoNewObject.SetActive(false);
        playerItemInfoOldObject.SetActive(false);
        princessItemInfoNewObject.SetActive(true);
        princessItemInfoOldObject.SetActive(true);
        // Category 98 shows the dress tables and skill counts with every sub-panel at offset zero.
        // Other princess categories hide those and move the exp and param rows to fixed offsets.
        if(Category == 98)
        {
            //新規作成General 
            PrincessParamDressNew.gameObject.SetActive( true );
            PrincessParamDressOld.gameObject.SetActive( true );
            // Blanked because, for category 98, SettingPrincess fills the dress tables rather than
            // these labels.
            labelPrincessNewPower.text = string.Empty;
            labelPrincessOldPower.text = string.Empty;
            princessSkillCountInfoNewObject.SetActive(true);
            princessSkillCountInfoOldObject.SetActive(true);

            princessEXPItemInfoNewObject.transform.localPosition = Vector3.zero;
            princessEXPItemInfoOldObject.transform.localPosition = Vector3.zero;
            princessParamItemInfoNewObject.transform.localPosition = Vector3.zero;
            princessParamItemInfoOldObject.transform.localPosition = Vector3.zero;
            princessSkillCountInfoNewObject.transform.localPosition = Vector3.zero;
            princessSkillCountInfoOldObject.transform.localPosition = Vector3.zero;

        }
        else
        {
            //新規作成General 
            PrincessParamDressNew.gameObject.SetActive( false );
            PrincessParamDressOld.gameObject.SetActive( false );
            princessSkillCountInfoNewObject.SetActive(false);
            princessSkillCountInfoOldObject.SetActive(false);

            //アクセサリーの見やすい場所までLevelを下げる(あくまで仮置き)
            princessEXPItemInfoNewObject.transform.localPosition = new Vector3(0,9,0);
            princessEXPItemInfoOldObject.transform.localPosition = new Vector3(0,11,0);
            princessParamItemInfoNewObject.transform.localPosition = new Vector3(0,27,0);
            princessParamItemInfoOldObject.transform.localPosition = new Vector3(0,30,0);
        }


        supporterItemInfoNewObject.SetActive(false);
        supporterItemInfoOldObject.SetActive(false);
    }

    private void ActivePlayerItemInfo()
    {
        // Each Active*ItemInfo method turns on exactly one panel group and turns off the others,
        // so calling any of them leaves a consistent state.
        playerItemInfoNewObject.SetActive(true);
        playerItemInfoOldObject.SetActive(true);
        princessItemInfoNewObject.SetActive(false);
        princessItemInfoOldObject.SetActive(false);
        //テーブルも消す
        PrincessParamDressNew.gameObject.SetActive( false );
        PrincessParamDressOld.gameObject.SetActive( false );
        supporterItemInfoNewObject.SetActive(false);
        supporterItemInfoOldObject.SetActive(false);
    }

    private void ActiveSupporterItemInfo()
    {
        playerItemInfoNewObject.SetActive(false);
        playerItemInfoOldObject.SetActive(false);
        princessItemInfoNewObject.SetActive(false);
        princessItemInfoOldObject.SetActive(false);
        //テーブルも消す
        PrincessParamDressNew.gameObject.SetActive( false );
        PrincessParamDressOld.gameObject.SetActive( false );
        supporterItemInfoNewObject.SetActive(true);
        supporterItemInfoOldObject.SetActive(true);
    }
    

    private void TopMessagePerformStart(int itemId)
    {
        messageTweener.Play(true);
        // The label skill runs only if the message object carries a BriterenSkillManager2 and
        // labelSkillAssetPath is non-empty.
        StarSkill(messageTweener.gameObject, labelSkillAssetPath);
    }

    private void StarPerformStart(byte index)
    {
        // The index is already zero-based, converted from starPopOrder. ObjectNullCheck has
        // verified that every star has a UITweener.
        UITweener tweener = starObjects[index].GetComponent<UITweener>();
        tweener.Play(true);
        StarSkill(starObjects[index], starSkillAssetPath);
    }

    private void ReSetTweener()
    {
        // The casts in the helpers assume endMoveTweener and messageTweener are TweenPosition, and
        // that itemIconTweener and the star tweeners are TweenScale; any other type throws
        // InvalidCastException.
        ReSetTweenerPosition(endMoveTweener);
        ReSetTweenerPosition(messageTweener);

        ReSetTweenerScale(itemIconTweener);

        for (byte index = 0; index < starObjects.Length; ++index)
        {
            UITweener tweener = starObjects[index].GetComponent<UITweener>();
            ReSetTweenerScale(tweener);
        }
        //ここでpopが初期化できていないとちらつくのでここで初期化
        itemIconTweener.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
    }

    private void ReSetTweenerPosition(UITweener tweener)
    {
        TweenPosition tweenPosition = (TweenPosition)tweener;
        tweenPosition.transform.localPosition = tweenPosition.from;
        tweener.Reset();
    }

    //大きさの初期化を行いたくないタイミングもあるので注意
    private void ReSetTweenerScale(UITweener tweener)
    {
        // Writing the from value to the transform before Reset puts the object in its start pose
        // at once, rather than waiting for the tween's first update.
        TweenScale tweenScale = (TweenScale)tweener;
        tweenScale.transform.localScale = tweenScale.from;
        tweener.Reset();
    }


    private void StarSkill(GameObject go, string skillName)
    {
        BriterenSkillManager2 skill = go.GetComponent<BriterenSkillManager2>();
        // Does nothing when the object has no skill manager or the name is empty.
        if (skill && !string.IsNullOrEmpty(skillName))
        {
            skill.ExecParallelAssetSkill(skillName);
        }
    }

    //タップしたらスキップ(仮置き)
    private void inputTouchDownEvent(Vector2 pos)
    {
        if (EnableTap)
        {
            // Cleared first so that the skip runs once and later taps do nothing.
            EnableTap = false;
            // An early tap leaves the remaining steps unplayed, including the info panel, the icon
            // move and the level swap.
            StopCoroutine("startEvent");
            StartCoroutine("enbdEvent");

            GoeSoundManager2.Instance.PlayAssetSe(soundEndAssetPath, soundEndVolume, 1.0f);
        }
    }

    //Debug用機能
    //以下パラメータはObjectの設定忘れないよう関数にまとめておく
    //シーンとObject名で警告が出ても気にしない(テスト時に移動し忘れているだけです)
    private bool ErrorCheck()
    {
        // Only reference checks are done; a failure logs once and makes Init take the error path.
        if (!ObjectNullCheck())
        {
            Debug.LogError("Object None");
            return false;
        }
        return true;
    }

    private bool ObjectNullCheck()
    {
        if (null == messageTweener ||
            null == itemIconTweener ||
            null == endMoveTweener ||
            null == messageSprite ||
            null == MaskObject ||
            null == itemIconSprite ||
            null == itemNameLabel)
        {
            return false;
        }

        // Stops at the first missing star or the first star without a UITweener, and logs the
        // index in the second case.
        for (byte index = 0; index < starObjects.Length; ++index)
        {
            if (null == starObjects[index])
            {
                return false;
            }
            UITweener tweener = starObjects[index].GetComponent<UITweener>();
            if (null == tweener)
            {
                Debug.LogError("starObject[" + index + "]not UITweener");
                return false;
            }
        }

        return true;
    }

    private void ErrorProcess()
    {
        // The finish message is sent before the object is destroyed, so a caller waiting for it
        // hears back even when setup fails.
        FinishPerform();
        Release();
    }

    public void DebugReStart()
    {
        // Passes one-based levels 2 and 1, which gives NewLv 1, OldLv 0 and PrincessAccseNo 0.
        Init(debugPlayItemId, 2, 1, debugPlayAutoDelete,0);
    }

    //コールバックが届くかのテスト
    //デバック用に仮置き
    public void TestCallBackCheck()
    {
        Debug.Log("TestCallBackCheck");
    }

}
