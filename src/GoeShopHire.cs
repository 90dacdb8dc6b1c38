/*
 * Runs a paged shop screen for levelling up companion characters. One frame is built for each
 * owned character and placed XOffset apart under ListBase. The user pages through them with arrow
 * buttons, drags, flicks or a scrollbar, and every route updates NowIndex and MoveOffset; the
 * tweened routes then reach WaitListMove, which refreshes the arrows, scrollbar and frame
 * colliders and releases input. ButtonTap checks a level-up against the level caps and local gold,
 * deducts the price, records it in PostNPCID/PostNPCLV and may start the change banner in
 * UpdateChangeStatus. TapCheck blocks most input while the list moves, a mask is shown or that
 * banner runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeShopHire : BriterenSceneBase
{
    /// <summary>
    /// Like the other two-element UI arrays below, this is indexed by GUIType. The loops in Start
    /// and EraseScene walk exactly two entries.
    /// </summary>
    public UISprite[] ArrowRImage;

    public UISprite[] ArrowLImage;

    public UISprite[] ArrowBImage;

    public UISprite[] ArrowTImage;

    public UILabel[] ButtonLabel;

    public UILabel[] ButtonPrice;

    public UILabel[] Gold;

    public UILabel[] Title;

    public UILabel LVUPLabel;

    public UIPanel ListPanel;

    public UIPanel[] ObjectPanel;

    public UIPanel PreViewPanel;

    public UISprite Mask;

    public UISprite[] ScrollbarFront;

    public UnityEngine.BoxCollider BackButton;

    /// <summary>
    /// These colliders pair with the Arrow*Image sprites of the same letter, and UpdateArrowState
    /// turns each pair on or off together.
    /// </summary>
    public UnityEngine.BoxCollider[] ArrwoR;

    public UnityEngine.BoxCollider[] ArrwoL;

    public UnityEngine.BoxCollider[] ArrwoB;

    public UnityEngine.BoxCollider[] ArrwoT;

    public UnityEngine.BoxCollider[] BuyButton;

    public UnityEngine.GameObject ListBase;

    public UnityEngine.GameObject[] FramePrefab;

    public UnityEngine.GameObject PreViewWindow;

    public UnityEngine.GameObject PreViewWindowNA;

    public UnityEngine.GameObject PreViewStopButton;

    public UnityEngine.BoxCollider PreViewCollider;

    public UnityEngine.BoxCollider PreViewStopCollider;

    public UnityEngine.BoxCollider MaskCollider;

    public UnityEngine.BoxCollider ScreenCollider;

    public UnityEngine.BoxCollider[] ScrollbarCollider;

    public UnityEngine.GameObject FrameBasePrefab;

    /// <summary>
    /// Moved vertically by BaseTween in ArrowButtonTap_V and CheckNextMove_V, which tween its y to
    /// V_MoveOffset.
    /// </summary>
    private UnityEngine.GameObject SelectListBase;

    /// <summary>
    /// Set to 1 when the scene manager reports a vertical screen and 0 otherwise, then used to pick
    /// the layout in every two-element array.
    /// </summary>
    private int GUIType;

    /// <summary>
    /// Current page, used as an index into NPCList. Every paging path clamps it to 0..MaxIndex-1.
    /// </summary>
    private int NowIndex;

    /// <summary>
    /// Number of pages, set from NPCList.Count in CheckNPC.
    /// </summary>
    private int MaxIndex;

    /// <summary>
    /// Target x of ListBase, normally NowIndex * XOffset negated. During a drag it holds the live
    /// finger position until CheckNextMove snaps it to a page.
    /// </summary>
    private float MoveOffset;

    private int V_NowIndex;

    private int V_MaxIndex;

    private float V_MoveOffset;

    /// <summary>
    /// Width of one page. YOffset is the vertical gap between frames stacked under the same frame
    /// base.
    /// </summary>
    private float XOffset = 747f;

    private float YOffset = 900f;

    /// <summary>
    /// While true, CreateNPCList instantiates new frames. After the first build it turns false, so
    /// later calls only refresh models until ChangeScreenRotation sets it again.
    /// </summary>
    private bool isInit = true;

    /// <summary>
    /// True while a page tween or gold error dialog is in progress, which makes TapCheck refuse
    /// input.
    /// </summary>
    private bool isMove;

    /// <summary>
    /// Set while a flick tween runs, so SceneTap can stop that tween mid-flight.
    /// </summary>
    private bool isFlick;

    /// <summary>
    /// CheckNPC clears this on its first run, so later calls keep the existing NPCList and
    /// MaxIndex.
    /// </summary>
    private bool isCheckNPC = true;

    /// <summary>
    /// One GoeNPCSortClass for each owned character, ordered by that class's own sort comparison.
    /// </summary>
    public System.Collections.ArrayList NPCList = new System.Collections.ArrayList();

    /// <summary>
    /// Frame GameObjects created by CreateNPCList, destroyed and cleared in ChangeScreenRotation.
    /// </summary>
    private System.Collections.ArrayList ListObject = new System.Collections.ArrayList();

    /// <summary>
    /// Maps JobID to the frame script. A later character with the same JobID replaces the earlier
    /// entry.
    /// </summary>
    private System.Collections.Hashtable ScriptList = new System.Collections.Hashtable();

    /// <summary>
    /// Maps JobID to the frame base object for that job. FrameBaseCount maps JobID to the number of
    /// frames stacked on it so far.
    /// </summary>
    private System.Collections.Hashtable FrameBaseList = new System.Collections.Hashtable();

    private System.Collections.Hashtable FrameBaseCount = new System.Collections.Hashtable();

    /// <summary>
    /// Parallel to PostNPCLV: the same index holds a character ID and the number of level-ups
    /// bought for it since the last reset.
    /// </summary>
    private System.Collections.ArrayList PostNPCID = new System.Collections.ArrayList();

    private System.Collections.ArrayList PostNPCLV = new System.Collections.ArrayList();

    private UnityEngine.Vector3[] WeaponStatusPos = new UnityEngine.Vector3[2];

    private UnityEngine.Vector3[] AccseStatusPos = new UnityEngine.Vector3[2];

    private UnityEngine.Vector3[] PrincessStatusPos = new UnityEngine.Vector3[2];

    /// <summary>
    /// H while a horizontal drag is in progress. Touch-up, cancel and flick act only when it is H
    /// and then reset it to NONE.
    /// </summary>
    private GoeShopHire.MOVETYPE MoveType;

    /// <summary>
    /// Gold spent through ButtonTap since the last reset. NowGold is the local balance after those
    /// deductions, and it is the value shown in the Gold label.
    /// </summary>
    private long TotalNeedGold;

    private long NowGold;

    /// <summary>
    /// Set when the level-up change banner starts. WaitChangeEffect turns true once the banner has
    /// finished appearing and may be dismissed.
    /// </summary>
    private bool isChangeEffect;

    private bool WaitChangeEffect;

    /// <summary>
    /// Set by SceneTap when a tap passes TapCheck. Drag, touch-up, cancel and flick events are
    /// ignored until then, and WaitListMove clears it again.
    /// </summary>
    private bool DownInput;

    /// <summary>
    /// Track length for the scrollbar thumb in UpdateScrollBar. PagePointSize is added as a fixed
    /// offset.
    /// </summary>
    private int BackGroundSize = 558;

    private int PagePointSize = 35;

    /// <summary>
    /// When true, ErrorCallBack leaves the scene after closing its dialog.
    /// </summary>
    private bool RemoveShopHire;

    public TweenPosition tPotision;

    public UIScrollBar[] horizontalScrollBar;

    private TweenPosition BaseTween;

    public TweenPosition LVUPTween;

    public GoeBackButton BackButtonScr;

    public UnityEngine.Vector3[] PreViewStopButtonPos;

    public UnityEngine.Vector3[] PreViewWindowSize;

    public UnityEngine.Vector3[] PreViewWindowNASize;

    public UnityEngine.Vector3[] PreViewColliderSize;

    /// <summary>
    /// When true, the device back button sends OK to SelectFrame's status popup instead of leaving
    /// the scene.
    /// </summary>
    private bool DrawStatusPopup;

    private GoeHireFrame SelectFrame;

    public BriterenRssGUI GoeRssGui;

    /// <summary>
    /// Paired with OnDisable, so the input handlers are attached only while this component is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent += new Action<Vector2>(this.inputTouchMoveDeltaEvent);
        BriterenInputManager.inputTouchUpEvent += new Action<Vector2>(this.inputTouchUpEvent);
        BriterenInputManager.inputTouchCancelEvent += new Action<Vector2>(this.inputTouchCancelEvent);
        BriterenInputManager.inputTouchFlickEvent += new Action<Vector2>(this.inputTouchFlickEvent);
        BriterenInputManager.inputBackButtonEvent += new Action(this.inputBackButtonEvent);
    }

    private void OnDisable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent -= new Action<Vector2>(this.inputTouchMoveDeltaEvent);
        BriterenInputManager.inputTouchUpEvent -= new Action<Vector2>(this.inputTouchUpEvent);
        BriterenInputManager.inputTouchCancelEvent -= new Action<Vector2>(this.inputTouchCancelEvent);
        BriterenInputManager.inputTouchFlickEvent -= new Action<Vector2>(this.inputTouchFlickEvent);
        BriterenInputManager.inputBackButtonEvent -= new Action(this.inputBackButtonEvent);
    }

    /// <summary>
    /// Both scrollbars report to OnHorizontalBar, which reads the bar for the current GUIType
    /// rather than the sender. The vertical arrows start hidden and disabled in both layouts.
    /// </summary>
    private void Start()
    {
        if (this.horizontalScrollBar[0] != null)
        {
            this.horizontalScrollBar[0].onChange += this.OnHorizontalBar;
        }
        if (this.horizontalScrollBar[1] != null)
        {
            this.horizontalScrollBar[1].onChange += this.OnHorizontalBar;
        }
        for (int i = 0; i < 2; i++)
        {
            this.ArrowBImage[i].enabled = false;
            this.ArrwoB[i].enabled = false;
            this.ArrowTImage[i].enabled = false;
            this.ArrwoT[i].enabled = false;
        }
    }

    /// <summary>
    /// Gold is read before UpdteScene so the label shows the current balance. Passing true resets
    /// the list to page 0 and keeps ListPanel hidden until WaitSceneTween; StartDrawScene then
    /// fades the screen in.
    /// </summary>
    public override void SceneInit()
    {
        this.UpdatePreViewUI(false);
        this.NowGold = GoeUserStatusManager.Instance.GetGold();
        this.EraseScene();
        this.UpdteScene(true);
        this.BackButtonScr.SetTitleLabel(2011000);
        base.StartCoroutine(this.StartDrawScene());
    }

    /// <summary>
    /// Releases every frame script before telling the scene manager that release has finished.
    /// </summary>
    public override void SceneRelease()
    {
        System.Collections.IEnumerator enumerator = this.ScriptList.Values.GetEnumerator();
        {
            while (enumerator.MoveNext())
            {
                GoeHireFrame goeHireFrame = (GoeHireFrame)enumerator.Current;
                goeHireFrame.ReleaseFrame();
            }
        }
        GoeSceneManager.Instance.FinSceneRelease();
    }

    /// <summary>
    /// Rebuilds the screen for the new layout. It releases the frames, destroys the frame bases and
    /// frame objects, and sets isInit so CreateNPCList instantiates again with FramePrefab for the
    /// new GUIType. UpdteScene(false) keeps NowIndex, so CheckStartListPos returns the list to the
    /// same page.
    /// </summary>
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        this.GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            this.GUIType = 1;
        }
        this.EraseScene();
        this.PreViewWindow.transform.localScale = this.PreViewWindowSize[this.GUIType];
        this.PreViewWindowNA.transform.localScale = this.PreViewWindowNASize[this.GUIType];
        this.PreViewCollider.size = this.PreViewColliderSize[this.GUIType];
        this.PreViewStopButton.transform.localPosition = this.PreViewStopButtonPos[this.GUIType];
        if (this.GoeRssGui != null)
        {
            this.GoeRssGui.ChangeScreenRotationStretch(screenAspect);
        }
        // Must be set before UpdteScene, or CreateNPCList would only refresh the frames destroyed
        // just below.
        this.isInit = true;
        System.Collections.IEnumerator enumerator = this.ScriptList.Values.GetEnumerator();
        {
            while (enumerator.MoveNext())
            {
                GoeHireFrame goeHireFrame = (GoeHireFrame)enumerator.Current;
                goeHireFrame.ReleaseFrame();
            }
        }
        System.Collections.IEnumerator enumerator2 = this.FrameBaseList.Values.GetEnumerator();
        {
            while (enumerator2.MoveNext())
            {
                GameObject frameBase = (GameObject)enumerator2.Current;
                UnityEngine.Object.DestroyObject(frameBase);
            }
        }
        this.ScriptList.Clear();
        for (int i = 0; i < this.ListObject.Count; i++)
        {
            UnityEngine.Object.DestroyObject((GameObject)this.ListObject[i]);
        }
        this.ListObject.Clear();
        this.UpdteScene(false);
        this.UpdateScrollBar();
    }

    /// <summary>
    /// Draws the additions and waits a short moment before fading in, so the screen is drawn before
    /// it becomes visible.
    /// </summary>
    public System.Collections.IEnumerator StartDrawScene()
    {
        this.DrawAddScene();
        yield return new UnityEngine.WaitForSeconds(0.01f);
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield break;
    }

    /// <summary>
    /// Disables the panels and colliders of both layouts. The preview UI is reset only while its
    /// panel is closed, so an open preview is left alone.
    /// </summary>
    public void EraseScene()
    {
        for (int i = 0; i < 2; i++)
        {
            this.ObjectPanel[i].enabled = false;
            this.ArrwoR[i].enabled = false;
            this.ArrwoL[i].enabled = false;
            this.BuyButton[i].enabled = false;
            this.ScrollbarCollider[i].enabled = false;
        }
        this.BackButton.enabled = false;
        this.ScreenCollider.enabled = false;
        if (!this.PreViewPanel.enabled)
        {
            this.UpdatePreViewUI(false);
        }
    }

    /// <summary>
    /// Unlike EraseScene, this enables only the controls of the current GUIType layout.
    /// </summary>
    public void UpdteScene(bool init)
    {
        this.GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            this.GUIType = 1;
        }
        this.ObjectPanel[this.GUIType].enabled = true;
        this.BackButton.enabled = true;
        this.BuyButton[this.GUIType].enabled = true;
        this.ScrollbarCollider[this.GUIType].enabled = true;
        this.ScreenCollider.enabled = true;
        this.Gold[this.GUIType].text = this.NowGold.ToString();
        this.CheckNPC();
        // On the first build the list panel stays hidden; WaitSceneTween enables it 0.5 s later.
        if (init)
        {
            this.ListPanel.enabled = false;
        }
        else
        {
            this.ListPanel.enabled = true;
        }
        this.CreateNPCList(init);
        // Runs after CreateNPCList, so the newly built frames also refresh their level button
        // colliders.
        foreach (GoeHireFrame goeHireFrame in this.ScriptList.Values)
        {
            goeHireFrame.UpdateLevelBuutonCollider();
        }
        this.UpdateArrowState();
        this.UpdateArrowState_V();
        this.CheckStartListPos();
    }

    /// <summary>
    /// Snaps the list to the current page with no tween. For example, NowIndex 2 gives x = -1494.
    /// </summary>
    private void CheckStartListPos()
    {
        this.MoveOffset = this.NowIndex * this.XOffset * -1f;
        UnityEngine.Vector3 localPosition = this.ListBase.transform.localPosition;
        localPosition.x = this.MoveOffset;
        this.ListBase.transform.localPosition = localPosition;
    }

    private void CheckNPC()
    {
        if (!this.isCheckNPC)
        {
            return;
        }
        this.isCheckNPC = false;
        this.NPCList.Clear();
        // JobID is the last two digits of item_id: for example, 1203 % 100 = 3. Characters without
        // inventory info are skipped.
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
        for (int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++)
        {
            int characterId = GoeDynamicStatusManager.Instance.CharacterIDList[i];
            GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(characterId);
            if (itemInfo != null)
            {
                GoeNPCSortClass goeNPCSortClass = new GoeNPCSortClass();
                goeNPCSortClass.ID = characterId;
                goeNPCSortClass.JobID = tableData.GetIntFromId(characterId, "item_id") % 100;
                goeNPCSortClass.LV = itemInfo.itemLevel;
                goeNPCSortClass.Sort = tableData.GetIntFromId(characterId, "sort");
                this.NPCList.Add(goeNPCSortClass);
            }
        }
        this.NPCList.Sort();
        // The scrollbar thumb covers one gap between pages: with 5 pages, barSize = 1 / 4 = 0.25.
        this.MaxIndex = this.NPCList.Count;
        this.horizontalScrollBar[0].barSize = 1f / (this.MaxIndex - 1);
        this.horizontalScrollBar[1].barSize = 1f / (this.MaxIndex - 1);
    }

    private void CreateNPCList(bool init)
    {
        // Clearing FrameBaseCount makes CreateListPosition start each job's stack at y = 0 again.
        this.FrameBaseList.Clear();
        this.FrameBaseCount.Clear();
        if (init)
        {
            this.ListBase.transform.localPosition = UnityEngine.Vector3.zero;
            this.NowIndex = 0;
            this.MoveOffset = 0f;
        }
        // After the first build only the existing frames' models are refreshed, and the page reset
        // above still applies when init is true.
        if (!this.isInit)
        {
            System.Collections.IEnumerator enumerator = this.ScriptList.Values.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    GoeHireFrame goeHireFrame = (GoeHireFrame)enumerator.Current;
                    goeHireFrame.UpdateModel(true);
                }
            }
            return;
        }
        if (this.NPCList != null && this.NPCList.Count != 0)
        {
            // First pass: one frame base per character at page i, stored by JobID so the second
            // pass can find its parent.
            for (int i = 0; i < this.NPCList.Count; i++)
            {
                GameObject frameBase = UnityEngine.Object.Instantiate<GameObject>(this.FrameBasePrefab);
                frameBase.transform.parent = this.ListBase.transform;
                frameBase.transform.localPosition = this.CreatePosition(i);
                frameBase.transform.localScale = UnityEngine.Vector3.one;
                GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[i];
                this.FrameBaseList[goeNPCSortClass.JobID] = frameBase;
            }
        }
        if (this.NPCList != null && this.NPCList.Count != 0)
        {
            int frameIndex = 0;
            // Second pass: the layout-specific frame goes under its job's frame base. frameIndex
            // always equals j here.
            for (int j = 0; j < this.NPCList.Count; j++)
            {
                GameObject frame = UnityEngine.Object.Instantiate<GameObject>(this.FramePrefab[this.GUIType]);
                GoeHireFrame hireFrame = frame.GetComponent<GoeHireFrame>();
                hireFrame.Shophire = this;
                GoeNPCSortClass npc = (GoeNPCSortClass)this.NPCList[j];
                this.ScriptList[npc.JobID] = hireFrame;
                this.ListObject.Add(frame);
                GameObject frameBase = (GameObject)this.FrameBaseList[npc.JobID];
                frame.transform.parent = frameBase.transform;
                frame.transform.localPosition = this.CreateListPosition(npc.JobID);
                frame.transform.localScale = UnityEngine.Vector3.one;
                hireFrame.UpdateFrame(npc.JobID, npc.ID, npc.LV, false, frameIndex);
                frameIndex++;
            }
        }
        // On the first build the models stay hidden until WaitSceneTween shows them together with
        // the list panel.
        if (init)
        {
            foreach (GoeHireFrame hireFrame in this.ScriptList.Values)
            {
                hireFrame.UpdateModel(false);
            }
            base.Invoke("WaitSceneTween", 0.5f);
        }
        this.isInit = false;
    }

    /// <summary>
    /// Invoked by name 0.5 s after the first build, which gives the scene time to appear before the
    /// list and models are shown.
    /// </summary>
    private void WaitSceneTween()
    {
        this.ListPanel.enabled = true;
        foreach (GoeHireFrame goeHireFrame in this.ScriptList.Values)
        {
            goeHireFrame.UpdateModel(true);
        }
    }

    /// <summary>
    /// Places page index i at x = i * XOffset; for example, index 3 gives x = 2241.
    /// </summary>
    private UnityEngine.Vector3 CreatePosition(int index)
    {
        UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
        pos.x = index * this.XOffset;
        return pos;
    }

    /// <summary>
    /// Returns the y for the next frame in a job's stack and increments that job's count. The first
    /// call for a job gives y = 0, the second 900, the third 1800.
    /// </summary>
    private UnityEngine.Vector3 CreateListPosition(int job)
    {
        UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
        int count = 0;
        if (this.FrameBaseCount.ContainsKey(job))
        {
            count = (int)this.FrameBaseCount[job];
            this.FrameBaseCount[job] = count + 1;
        }
        else
        {
            this.FrameBaseCount[job] = 1;
        }
        pos.y = count * this.YOffset;
        return pos;
    }

    /// <summary>
    /// Updates the buy button for the character on the current page. For example, with player level
    /// 10, NPCLvUpperLimit 5 and character level 15, the button is disabled and the price shows
    /// "-". Otherwise the price comes from the levelups row for the current level, and row 0 is
    /// used when the character is not owned.
    /// </summary>
    private void UpdateBuyButton()
    {
        GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[this.NowIndex];
        int iD = goeNPCSortClass.ID;
        GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(iD);
        if (itemInfo != null && goeNPCSortClass.LV >= GoeUserStatusManager.Instance.GetLevel() + GoeDynamicStatusManager.Instance.NPCLvUpperLimit)
        {
            this.BuyButton[this.GUIType].enabled = false;
            this.ButtonPrice[this.GUIType].text = "-";
            this.ButtonLabel[this.GUIType].text = GoeDataTableManager.Instance.GetText(4000142);
            this.ButtonLabel[this.GUIType].color = new UnityEngine.Color(255f, 255f, 255f, 255f);
        }
        else
        {
            this.BuyButton[this.GUIType].enabled = true;
            this.ButtonLabel[this.GUIType].text = GoeDataTableManager.Instance.GetText(4000083);
            this.ButtonLabel[this.GUIType].color = new UnityEngine.Color(254f, 149f, 0f, 255f);
            GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("levelups");
            int lv;
            if (itemInfo != null)
            {
                lv = goeNPCSortClass.LV;
            }
            else
            {
                lv = 0;
            }
            this.ButtonPrice[this.GUIType].text = tableData.GetIntFromId(lv, "npc_gold").ToString();
        }
    }

    /// <summary>
    /// Disables the side arrows in both layouts, then enables the left arrow only past page 0 and
    /// the right arrow only before the last page. With a single page both stay hidden.
    /// </summary>
    private void UpdateArrowState()
    {
        this.ArrwoR[0].enabled = false;
        this.ArrwoR[1].enabled = false;
        this.ArrwoL[0].enabled = false;
        this.ArrwoL[1].enabled = false;
        if (this.NowIndex <= 0)
        {
            this.ArrwoL[this.GUIType].enabled = false;
            this.ArrowLImage[this.GUIType].enabled = false;
        }
        else
        {
            this.ArrwoL[this.GUIType].enabled = true;
            this.ArrowLImage[this.GUIType].enabled = true;
        }
        if (this.NowIndex >= this.MaxIndex - 1)
        {
            this.ArrwoR[this.GUIType].enabled = false;
            this.ArrowRImage[this.GUIType].enabled = false;
        }
        else
        {
            this.ArrwoR[this.GUIType].enabled = true;
            this.ArrowRImage[this.GUIType].enabled = true;
        }
    }

    /// <summary>
    /// Disables the vertical arrow colliders in both layouts, whatever V_NowIndex is.
    /// </summary>
    private void UpdateArrowState_V()
    {
        this.ArrwoT[0].enabled = false;
        this.ArrwoT[1].enabled = false;
        this.ArrwoB[0].enabled = false;
        this.ArrwoB[1].enabled = false;
    }

    /// <summary>
    /// Returns the position of the first character with this JobID. An unknown job gives 0, the
    /// first page.
    /// </summary>
    private int GetListIndex(int job)
    {
        for (int i = 0; i < this.NPCList.Count; i++)
        {
            GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[i];
            if (job == goeNPCSortClass.JobID)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// The checks run in this order: overall max level, then the player-level cap, then gold. Each
    /// failure shows a dialog that closes through ErrorCallBack. The price uses the level before
    /// the increment. For example, with NowGold 500 and npc_gold 300, success leaves NowGold 200
    /// and TotalNeedGold 300.
    /// </summary>
    public void ButtonTap(int job)
    {
        if (!this.TapCheck())
        {
            return;
        }
        GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[this.GetListIndex(job)];
        int iD = goeNPCSortClass.ID;
        GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(iD);
        int needGold = 0;
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("levelups");
        int lv;
        if (itemInfo != null)
        {
            lv = goeNPCSortClass.LV;
        }
        else
        {
            lv = 0;
        }
        needGold = tableData.GetIntFromId(lv, "npc_gold");
        if (goeNPCSortClass.LV >= GoeDynamicStatusManager.Instance.MaxCharaLV)
        {
            CallBack.CallBack ok = new CallBack.CallBack(this.ErrorCallBack);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, ok, 20000069, null);
        }
        else
        {
            // Uses LV even when itemInfo is null, so an unowned character is compared with its
            // stored level.
            if (goeNPCSortClass.LV >= GoeUserStatusManager.Instance.GetLevel() + GoeDynamicStatusManager.Instance.NPCLvUpperLimit)
            {
                System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                arrayList.Add(GoeDynamicStatusManager.Instance.NPCLvUpperLimit);
                CallBack.CallBack ok2 = new CallBack.CallBack(this.ErrorCallBack);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, ok2, 20000068, arrayList);
            }
            else
            {
                if (needGold > this.NowGold)
                {
                    // Blocks input until ErrorCallBack clears the flag. An unowned character gets
                    // its own message ID.
                    this.isMove = true;
                    int messageId = 20000000;
                    if (itemInfo == null)
                    {
                        messageId = 20000001;
                    }
                    CallBack.CallBack ok3 = new CallBack.CallBack(this.ErrorCallBack);
                    GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, ok3, messageId, null);
                }
                else
                {
                    this.TotalNeedGold += needGold;
                    this.NowGold -= needGold;
                    // FinLevelUpNPC works on NowIndex, so the page is moved to the tapped job
                    // before the level-up.
                    this.NowIndex = this.GetListIndex(job);
                    this.FinLevelUpNPC();
                }
            }
        }
    }

    /// <summary>
    /// Called when any OK dialog from ButtonTap closes. It clears isMove and removes the dialog,
    /// and it also leaves the scene if RemoveShopHire is set.
    /// </summary>
    private void ErrorCallBack(NorvaLix.CallBackType Type)
    {
        this.isMove = false;
        GoePopUpManager.Instance.RemoveDialog();
        if (this.RemoveShopHire)
        {
            base.StartCoroutine(this.ChangeScene());
        }
    }

    private void FinLevelUpNPC()
    {
        // Levels up the companion on the current page, which ButtonTap sets to the job it looked
        // up.
        GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[this.NowIndex];
        GoeHireFrame goeHireFrame = (GoeHireFrame)this.ScriptList[goeNPCSortClass.JobID];
        goeNPCSortClass.LV++;
        this.NPCList[this.NowIndex] = goeNPCSortClass;
        goeHireFrame.UpdateFrame(goeNPCSortClass.JobID, goeNPCSortClass.ID, goeNPCSortClass.LV, true, this.NowIndex);
        goeHireFrame.GoEventSkill();
        this.Gold[this.GUIType].text = this.NowGold.ToString();
        // For example, the first level-up of ID 7 appends 7 with count 1, and a second one raises
        // that count to 2.
        int index = -1;
        if (this.PostNPCID.IndexOf(goeNPCSortClass.ID) != -1)
        {
            index = this.PostNPCID.IndexOf(goeNPCSortClass.ID);
            int level = (int)this.PostNPCLV[index];
            level++;
            this.PostNPCLV[index] = level;
        }
        else
        {
            index = this.PostNPCID.Count;
            this.PostNPCID.Add(goeNPCSortClass.ID);
            this.PostNPCLV.Add(1);
        }
        // These flags are read after UpdateFrame and GoEventSkill have run for the new level.
        if (goeHireFrame.ChangeItem || goeHireFrame.ChangeSkill)
        {
            this.isChangeEffect = true;
            base.StartCoroutine(this.UpdateChangeStatus(goeHireFrame, goeNPCSortClass));
        }
    }

    /// <summary>
    /// Builds the banner text with the character name line first, then optional item and skill
    /// lines, filling the "%s" and "%d" placeholders. The skill row ID is ID * 100 + 1, so
    /// character 12 uses 1201.
    /// </summary>
    private IEnumerator UpdateChangeStatus(GoeHireFrame Scr, GoeNPCSortClass Class)
    {
        string status = string.Empty;
        string name = GoeDataTableManager.Instance.GetText(4000133);
        name = name.Replace("%s", GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Class.ID, "text")));
        status = name;
        if (Scr.ChangeItem)
        {
            string itemText = GoeDataTableManager.Instance.GetText(4000134);
            itemText = itemText.Replace("%s", GoeDataTableManager.Instance.GetText(Scr.OldItemID));
            status = status + "\n" + itemText;
            // Cleared here so the next level-up does not show this change again.
            Scr.ChangeItem = false;
        }
        if (Scr.ChangeSkill)
        {
            string skillText = GoeDataTableManager.Instance.GetText(4000135);
            int skillID = Class.ID * 100 + 1;
            skillText = skillText.Replace("%s", GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("skilldatas", skillID, "text")));
            skillText = skillText.Replace("%d", Scr.OldSkillLV.ToString());
            status = status + "\n" + skillText;
            Scr.ChangeSkill = false;
        }
        this.LVUPLabel.text = status;
        yield return new WaitForSeconds(0.2f);
        this.LVUPTween.Play(true);
        // The mask makes TapCheck fail, which blocks input until TapChangeEffect removes it.
        this.Mask.enabled = true;
        this.MaskCollider.enabled = true;
        yield return new WaitForSeconds(0.3f);
        // Set only after 0.5 s in total, so TapChangeEffect cannot dismiss the banner while it is
        // still appearing.
        this.WaitChangeEffect = true;
        yield break;
    }

    /// <summary>
    /// Receives the result code for the level-ups. It checks the level condition for each owned
    /// character: for example, character 3 maps to condition 501 + 3 - 1 = 503. It then resets the
    /// local gold tracking from the user status.
    /// </summary>
    private void FinLevelUpNPCPost(GalreBex.ErrorCode eCode)
    {
        for (int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++)
        {
            int characterId = GoeDynamicStatusManager.Instance.CharacterIDList[i];
            GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(characterId);
            if (itemInfo != null)
            {
                GoeQuestAchievementManagerParamater.QuestAchievementCondition condition = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(501 + characterId - 1);
                bool newCleared = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, itemInfo.itemLevel, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
            }
        }
        GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
        this.TotalNeedGold = 0L;
        this.NowGold = GoeUserStatusManager.Instance.GetGold();
        this.PostNPCID.Clear();
        this.PostNPCLV.Clear();
        // On success it updates the companion data and leaves the scene. Otherwise it rebuilds the
        // frames for the current layout with the reloaded gold.
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            NorvaLixManager.Instance.UpdateNpcStatus();
            NorvaLixManager.Instance.UpdateNpcAvatar();
            base.StartCoroutine(this.ChangeScene());
        }
        else
        {
            this.ChangeScreenRotation(GoeSceneManager.Instance.ScreenAcpect);
        }
    }

    /// <summary>
    /// Waits for the blackout fade to finish before hiding the models and list, so the change is
    /// not visible.
    /// </summary>
    private System.Collections.IEnumerator ChangeScene()
    {
        yield return base.StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        foreach (GoeHireFrame goeHireFrame in this.ScriptList.Values)
        {
            goeHireFrame.UpdateModel(false);
        }
        this.ListPanel.enabled = false;
        GoeSceneManager.Instance.RemoveScene();
        yield break;
    }

    /// <summary>
    /// Reads the direction from the object's name with "Button" removed, so "RButton" moves right
    /// and "LButton" moves left. At either end the clamp keeps the index and nothing moves.
    /// </summary>
    public void ArrowButtonTap(UnityEngine.GameObject Gameobject)
    {
        if (!this.TapCheck())
        {
            return;
        }
        int oldIndex = this.NowIndex;
        string a = Gameobject.name.Replace("Button", string.Empty);
        if (a == "R")
        {
            this.NowIndex++;
        }
        else if (a == "L")
        {
            this.NowIndex--;
        }
        if (this.NowIndex < 0)
        {
            this.NowIndex = 0;
        }
        if (this.NowIndex >= this.MaxIndex)
        {
            this.NowIndex = this.MaxIndex - 1;
        }
        this.MoveOffset = this.NowIndex * this.XOffset * -1f;
        if (oldIndex != this.NowIndex)
        {
            this.tPotision.duration = 0.3f;
            this.tPotision.from = this.ListBase.transform.localPosition;
            this.tPotision.to = new UnityEngine.Vector3(this.NowIndex * this.XOffset * -1f, this.tPotision.from.y, this.tPotision.from.z);
            this.tPotision.Reset();
            this.tPotision.Play(true);
            this.isMove = true;
            // Started by name so SceneTap can stop it. After 0.1 s it releases input and refreshes
            // the arrows, scrollbar and colliders.
            base.StartCoroutine("WaitListMove", 0.1f);
        }
    }

    /// <summary>
    /// Vertical counterpart of ArrowButtonTap: "T" increases V_NowIndex and "B" decreases it. The
    /// clamp here allows V_MaxIndex itself as the highest index.
    /// </summary>
    public void ArrowButtonTap_V(UnityEngine.GameObject Gameobject)
    {
        if (!this.TapCheck())
        {
            return;
        }
        int oldIndex = this.V_NowIndex;
        string a = Gameobject.name.Replace("Button", string.Empty);
        if (a == "T")
        {
            this.V_NowIndex++;
        }
        else if (a == "B")
        {
            this.V_NowIndex--;
        }
        if (this.V_NowIndex < 0)
        {
            this.V_NowIndex = 0;
        }
        if (this.V_NowIndex >= this.V_MaxIndex)
        {
            this.V_NowIndex = this.V_MaxIndex;
        }
        this.V_MoveOffset = this.V_NowIndex * this.YOffset * -1f;
        if (oldIndex != this.V_NowIndex)
        {
            this.BaseTween.from = this.SelectListBase.transform.localPosition;
            this.BaseTween.to = new UnityEngine.Vector3(this.BaseTween.from.x, this.V_MoveOffset, this.BaseTween.from.z);
            this.BaseTween.Reset();
            this.BaseTween.Play(true);
            this.isMove = true;
            base.Invoke("WaitListMove_V", 0.3f);
        }
    }

    /// <summary>
    /// Snaps after a drag. If the finger ended more than 100 units from the current page, the list
    /// moves one page toward it; otherwise it returns to the current page. For example, with
    /// NowIndex 1 (page at -747): MoveOffset -900 differs by 153, so NowIndex becomes 2, while -800
    /// differs by 53 and snaps back to -747.
    /// </summary>
    private void CheckNextMove()
    {
        float pageOffset = this.NowIndex * this.XOffset * -1f;
        if (UnityEngine.Mathf.Abs(UnityEngine.Mathf.Abs(pageOffset) - UnityEngine.Mathf.Abs(this.MoveOffset)) > 100f)
        {
            if (pageOffset > this.MoveOffset)
            {
                this.NowIndex++;
            }
            else if (pageOffset < this.MoveOffset)
            {
                this.NowIndex--;
            }
            if (this.NowIndex < 0)
            {
                this.NowIndex = 0;
            }
            if (this.NowIndex >= this.MaxIndex)
            {
                this.NowIndex = this.MaxIndex - 1;
            }
        }
        this.MoveOffset = this.NowIndex * this.XOffset * -1f;
        this.tPotision.duration = 0.3f;
        this.tPotision.from = this.ListBase.transform.localPosition;
        this.tPotision.to = new UnityEngine.Vector3(this.NowIndex * this.XOffset * -1f, this.tPotision.from.y, this.tPotision.from.z);
        this.tPotision.Reset();
        this.tPotision.Play(true);
        this.isMove = true;
        base.StartCoroutine("WaitListMove", 0.3f);
    }

    /// <summary>
    /// Same snapping rule on the vertical axis, except that the upper clamp allows V_MaxIndex
    /// itself.
    /// </summary>
    private void CheckNextMove_V()
    {
        float pageOffset = this.V_NowIndex * this.YOffset * -1f;
        if (UnityEngine.Mathf.Abs(UnityEngine.Mathf.Abs(pageOffset) - UnityEngine.Mathf.Abs(this.V_MoveOffset)) > 100f)
        {
            if (pageOffset > this.V_MoveOffset)
            {
                this.V_NowIndex++;
            }
            else if (pageOffset < this.V_MoveOffset)
            {
                this.V_NowIndex--;
            }
            if (this.V_NowIndex < 0)
            {
                this.V_NowIndex = 0;
            }
            if (this.V_NowIndex > this.V_MaxIndex)
            {
                this.V_NowIndex = this.V_MaxIndex;
            }
        }
        this.V_MoveOffset = this.V_NowIndex * this.YOffset * -1f;
        this.BaseTween.from = this.SelectListBase.transform.localPosition;
        this.BaseTween.to = new UnityEngine.Vector3(this.BaseTween.from.x, this.V_MoveOffset, this.BaseTween.from.z);
        this.BaseTween.Reset();
        this.BaseTween.Play(true);
        this.isMove = true;
        base.Invoke("WaitListMove_V", 0.3f);
    }

    /// <summary>
    /// Clears every movement flag, DownInput included, so a new drag needs a new SceneTap. It then
    /// refreshes the arrows, scrollbar and each frame's level button collider for the new page.
    /// </summary>
    private System.Collections.IEnumerator WaitListMove(float time)
    {
        yield return new UnityEngine.WaitForSeconds(time);
        this.isFlick = false;
        this.isMove = false;
        this.DownInput = false;
        this.UpdateArrowState();
        this.UpdateScrollBar();
        this.UpdateArrowState_V();
        foreach (GoeHireFrame goeHireFrame in this.ScriptList.Values)
        {
            goeHireFrame.UpdateLevelBuutonCollider();
        }
        yield break;
    }

    /// <summary>
    /// Unlike WaitListMove, this leaves DownInput and the scrollbar unchanged.
    /// </summary>
    private void WaitListMove_V()
    {
        this.isFlick = false;
        this.isMove = false;
        this.UpdateArrowState_V();
    }

    /// <summary>
    /// Sizes the preview window for the current layout before showing it. The preview turns the
    /// mask on, so TapCheck blocks other input until the stop button is tapped.
    /// </summary>
    public void TapPreViewButton(int job, int slv)
    {
        if (!this.TapCheck())
        {
            return;
        }
        this.PreViewWindow.transform.localScale = this.PreViewWindowSize[this.GUIType];
        this.PreViewWindowNA.transform.localScale = this.PreViewWindowNASize[this.GUIType];
        this.PreViewCollider.size = this.PreViewColliderSize[this.GUIType];
        this.PreViewStopButton.transform.localPosition = this.PreViewStopButtonPos[this.GUIType];
        this.UpdatePreViewUI(true);
        GoeSceneManager.Instance.UICamera2.active = true;
        // The level passed to the preview is derived from the job and the frame's slv by
        // GetNPCSkillLevel.
        int skillLevel = GoeGenericFunction.Instance.GetNPCSkillLevel(job, slv);
        NorvaLixManager.Instance.StartSkillPreview(job, skillLevel, true, 0, this.PreViewCollider, NorvaLix.SkillPreviewType.SHOP_HIRE, 0);
    }

    /// <summary>
    /// Skips TapCheck, because the preview's own mask would otherwise make the stop button
    /// unusable.
    /// </summary>
    public void TapPreViewStopButton()
    {
        this.UpdatePreViewUI(false);
        GoeSceneManager.Instance.UICamera2.active = false;
        NorvaLixManager.Instance.DestroyBattle(true);
    }

    private void UpdatePreViewUI(bool _state)
    {
        this.PreViewPanel.enabled = _state;
        this.PreViewCollider.enabled = _state;
        this.PreViewStopCollider.enabled = _state;
        // The mask is left alone while the change banner is running or waiting, so closing a
        // preview does not remove the banner's mask.
        if (!this.isChangeEffect && !this.WaitChangeEffect)
        {
            this.Mask.enabled = _state;
            this.MaskCollider.enabled = _state;
        }
    }

    public void TapBackTopButton()
    {
        if (!this.TapCheck())
        {
            return;
        }
        // Set before the fade so inputBackButtonEvent ignores further back presses while the scene
        // is leaving.
        this.SceneMove = true;
        base.StartCoroutine(this.ChangeScene());
    }

    /// <summary>
    /// Performs the same hiding steps that ChangeScene runs after its fade.
    /// </summary>
    private void EraseSceneFunction()
    {
        foreach (GoeHireFrame goeHireFrame in this.ScriptList.Values)
        {
            goeHireFrame.UpdateModel(false);
        }
        this.ListPanel.enabled = false;
    }

    /// <summary>
    /// The division is done on ints before scaling. For example, with 5 pages, 558 / 4 = 139, so
    /// page 2 gives x = 278 + 35 = 313. With a single page, the x is 35.
    /// </summary>
    private void UpdateScrollBar()
    {
        UnityEngine.Vector3 localPosition = this.ScrollbarFront[this.GUIType].transform.localPosition;
        if (this.MaxIndex > 1)
        {
            localPosition.x = (this.BackGroundSize / (this.MaxIndex - 1) * this.NowIndex) + (float)this.PagePointSize;
        }
        else
        {
            localPosition.x = (this.BackGroundSize / this.MaxIndex * this.NowIndex) + (float)this.PagePointSize;
        }
        this.ScrollbarFront[this.GUIType].transform.localPosition = localPosition;
    }

    /// <summary>
    /// A tap during a flick freezes the list where it is: the pending WaitListMove is stopped, the
    /// tween is disabled and the current x becomes MoveOffset. DownInput is still set and MoveType
    /// is H, so the next touch-up snaps to a page through CheckNextMove.
    /// </summary>
    public void SceneTap()
    {
        if (this.isFlick)
        {
            base.StopCoroutine("WaitListMove");
            this.MoveType = GoeShopHire.MOVETYPE.H;
            this.tPotision.enabled = false;
            this.MoveOffset = this.tPotision.transform.localPosition.x;
            this.isFlick = false;
            this.isMove = false;
            return;
        }
        if (!this.TapCheck())
        {
            return;
        }
        this.DownInput = true;
    }

    /// <summary>
    /// Input is accepted only when no flick or tween is running, no mask is showing and no change
    /// banner is active.
    /// </summary>
    private bool TapCheck()
    {
        return !this.isFlick && !this.isMove && !this.Mask.enabled && !this.isChangeEffect;
    }

    /// <summary>
    /// Dismisses the banner only once both flags are set, which means at least 0.5 s after
    /// UpdateChangeStatus began.
    /// </summary>
    private void TapChangeEffect()
    {
        if (this.isChangeEffect && this.WaitChangeEffect)
        {
            this.LVUPTween.Play(false);
            this.Mask.enabled = false;
            this.MaskCollider.enabled = false;
            this.isChangeEffect = false;
            this.WaitChangeEffect = false;
        }
    }

    /// <summary>
    /// Follows the finger on x, clamped between 0 and the last page. For example, with 5 pages the
    /// limit is -4 * 747 = -2988.
    /// </summary>
    private void inputTouchMoveDeltaEvent(UnityEngine.Vector2 pos)
    {
        if (!this.TapCheck())
        {
            return;
        }
        if (!this.DownInput)
        {
            return;
        }
        this.MoveType = GoeShopHire.MOVETYPE.H;
        this.MoveOffset += pos.x;
        if (this.MoveOffset > 0f)
        {
            this.MoveOffset = 0f;
        }
        if (this.MoveOffset < (this.MaxIndex - 1) * this.XOffset * -1f)
        {
            this.MoveOffset = (this.MaxIndex - 1) * this.XOffset * -1f;
        }
        UnityEngine.Vector3 localPosition = this.ListBase.transform.localPosition;
        localPosition.x = this.MoveOffset;
        this.ListBase.transform.localPosition = localPosition;
    }

    /// <summary>
    /// Snaps to a page only after a horizontal drag. In every case it resets MoveType so the next
    /// gesture starts fresh.
    /// </summary>
    private void inputTouchUpEvent(UnityEngine.Vector2 pos)
    {
        if (!this.TapCheck())
        {
            return;
        }
        if (!this.DownInput)
        {
            return;
        }
        if (this.MoveType == GoeShopHire.MOVETYPE.H)
        {
            this.CheckNextMove();
        }
        this.MoveType = GoeShopHire.MOVETYPE.NONE;
    }

    /// <summary>
    /// Handles a cancelled touch exactly like touch-up, so an interrupted drag still snaps to a
    /// page.
    /// </summary>
    private void inputTouchCancelEvent(UnityEngine.Vector2 pos)
    {
        if (!this.TapCheck())
        {
            return;
        }
        if (!this.DownInput)
        {
            return;
        }
        if (this.MoveType == GoeShopHire.MOVETYPE.H)
        {
            this.CheckNextMove();
        }
        this.MoveType = GoeShopHire.MOVETYPE.NONE;
    }

    private void inputTouchFlickEvent(UnityEngine.Vector2 pos)
    {
        if (!this.TapCheck())
        {
            return;
        }
        if (!this.DownInput)
        {
            return;
        }
        if (this.MoveType == GoeShopHire.MOVETYPE.H)
        {
            this.isFlick = true;
            // Converts flick speed into a page count, with at least one page. For example, if
            // FlickCoefficient were 500, x = -1200 would give 2.4, which rounds to 2 pages.
            float pages = UnityEngine.Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
            pages = UnityEngine.Mathf.Round(pages);
            if (pages <= 0f)
            {
                pages = 1f;
            }
            // A leftward flick (negative x) advances to later pages.
            if (pos.x < 0f)
            {
                this.NowIndex += (int)pages;
            }
            else
            {
                this.NowIndex -= (int)pages;
            }
            // When a flick overshoots, pages is reduced by the overshoot. The tween duration then
            // counts only the pages that are actually travelled.
            if (this.NowIndex < 0)
            {
                pages += this.NowIndex;
                this.NowIndex = 0;
            }
            if (this.NowIndex >= this.MaxIndex)
            {
                // Recomputes pages as the real distance to the last page. For example, with MaxIndex
                // 5, a start at page 2 and a flick of 4: NowIndex becomes 6, so pages = 4 - (6 - 4)
                // = 2.
                pages = (this.MaxIndex - 1) - (this.NowIndex - pages);
                this.NowIndex = this.MaxIndex - 1;
            }
            this.MoveOffset = this.NowIndex * this.XOffset * -1f;
            this.tPotision.from = this.ListBase.transform.localPosition;
            // Both the tween and the wait before WaitListMove run 0.3 s per page, so input is
            // released when the list arrives.
            this.tPotision.duration = pages * 0.3f;
            this.tPotision.to = new UnityEngine.Vector3(this.NowIndex * this.XOffset * -1f, this.tPotision.from.y, this.tPotision.from.z);
            this.tPotision.Reset();
            this.tPotision.Play(true);
            this.isMove = true;
            base.StartCoroutine("WaitListMove", pages * 0.3f);
        }
        this.MoveType = GoeShopHire.MOVETYPE.NONE;
    }

    /// <summary>
    /// Ignored while any popup is drawn or the scene is already leaving. If the status popup is
    /// open it is confirmed; otherwise a sound plays and the screen goes back.
    /// </summary>
    private void inputBackButtonEvent()
    {
        if (GoePopUpManager.Instance.CheckDrawPopUp())
        {
            return;
        }
        if (this.SceneMove)
        {
            return;
        }
        if (this.DrawStatusPopup)
        {
            this.SelectFrame.StatusPopupScr.TapOkButton();
        }
        else
        {
            GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
            this.TapBackTopButton();
        }
    }

    /// <summary>
    /// Jumps to the page for the current layout's scroll value, computed as scrollValue * MaxIndex
    /// rounded down. For example, with 5 pages, 0.5 gives page 2, and 1.0 gives 5, which is clamped
    /// to 4. The jump has no tween, and WaitListMove releases input after 0.1 s.
    /// </summary>
    private void OnHorizontalBar(UIScrollBar sb)
    {
        if (!this.TapCheck())
        {
            return;
        }
        this.isMove = true;
        float scrollValue = (this.horizontalScrollBar[this.GUIType] != null) ? this.horizontalScrollBar[this.GUIType].scrollValue : 0f;
        this.NowIndex = (int)(scrollValue / (1f / this.MaxIndex));
        if (this.NowIndex < 0)
        {
            this.NowIndex = 0;
        }
        if (this.NowIndex >= this.MaxIndex)
        {
            this.NowIndex = this.MaxIndex - 1;
        }
        this.MoveOffset = this.NowIndex * this.XOffset * -1f;
        UnityEngine.Vector3 localPosition = this.ListBase.transform.localPosition;
        localPosition.x = this.MoveOffset;
        this.ListBase.transform.localPosition = localPosition;
        base.StartCoroutine("WaitListMove", 0.1f);
    }

    public void StartLevelUpEfffect()
    {
    }

    public int GetNowIndex()
    {
        return this.NowIndex;
    }

    /// <summary>
    /// Clears the flag so the back button leaves the scene again.
    /// </summary>
    private void CloseStatusPopUp()
    {
        this.DrawStatusPopup = false;
    }

    /// <summary>
    /// Finds the page from ListBase's actual x rather than NowIndex. For example, x = -1494 rounds
    /// to -2, which gives page 2. The message is sent with DontRequireReceiver, so a frame without
    /// that handler raises no error.
    /// </summary>
    private void ShowStatusPopupWindow()
    {
        this.DrawStatusPopup = true;
        float x = this.ListBase.transform.localPosition.x;
        int page = UnityEngine.Mathf.Abs(UnityEngine.Mathf.RoundToInt(x / this.XOffset));
        GoeNPCSortClass goeNPCSortClass = (GoeNPCSortClass)this.NPCList[page];
        GoeHireFrame goeHireFrame = (GoeHireFrame)this.ScriptList[goeNPCSortClass.JobID];
        this.SelectFrame = goeHireFrame;
        goeHireFrame.SendMessage("ShowStatusPopupWindow", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// NONE between gestures and H during a horizontal drag.
    /// </summary>
    private enum MOVETYPE
    {
        NONE,
        H,
        V
    }
}
