/*
 * Builds, lays out and sorts the scrollable list of backers offered during the SELECT_BACKER stage
 * phase. SetFriend resolves a stage-specific helper id and starts CreateFriendList, which
 * instantiates one friend prefab per HelperList entry plus an optional NPC entry, sorts them by
 * SortType, places them under Offset and hands off to WaitReposition for range limits and the
 * scroll bar. FriendBase holds the GameObjects and ScrList holds their GoeFriendBase scripts; an
 * empty FriendBase is what triggers a full rebuild. NowActive lets ChangeScreenRotation activate a
 * hidden list so its coroutines can run, then hide it again once layout ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeSelectBacker : MonoBehaviour
{
    /// <summary>
    /// Either builds the list from scratch, when FriendBase is empty, or refreshes the existing
    /// entries and recreates only the NPC entry. It then lays everything out and starts
    /// WaitReposition with the row count.
    /// </summary>
    private IEnumerator CreateFriendList()
    {
        this.StageLabel.text = string.Empty;
        this.ScrollBar.alpha = 0f;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            this.ViewCamera.transform.localPosition = new Vector3(0f, 3000f, 0f);
        }
        else
        {
            this.ViewCamera.transform.localPosition = new Vector3(0f, 4000f, -800f);
        }
        // Waits one fixed update after moving the camera before reading stage data. If the
        // selected stage is not in stagedatas, the coroutine stops here: the label stays empty and
        // the scroll bar stays hidden.
        yield return new WaitForFixedUpdate();
        if (!GoeDataTableManager.Instance.ContainsId("stagedatas", GoeDynamicStatusManager.Instance.SelectStageID))
        {
            yield break;
        }
        this.StageLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", GoeDynamicStatusManager.Instance.SelectStageID, "stage_name_id"));
        if (!this.sManager.IsTreasureShipStage)
        {
            GoeStageIcon gsi = null;
            if (GoeDynamicStatusManager.Instance.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID)
            {
                gsi = (GoeStageIcon)this.sManager.StageIconBaseScript.StageIconTable[GoeDynamicStatusManager.Instance.SelectStageID.ToString()];
            }
            else
            {
                gsi = (GoeStageIcon)this.sManager.StageIconBaseScript.EventStageIconTable[GoeDynamicStatusManager.Instance.SelectStageID.ToString()];
            }
        }
        // The rebuild path clears both lists together so that ScrList and FriendBase keep matching
        // counts, which UpdateParamPanelChangeState relies on when it indexes ScrList by
        // FriendBase.Count.
        if (this.FriendBase.Count <= 0)
        {
            this.ScrList.Clear();
            this.FriendBase.Clear();
            this.FriendList = GoeDynamicStatusManager.Instance.HelperList;
            if (!this.CheckTutorial())
            {
                // The NPC entry appears only outside the tutorial and only when recommended
                // backers remain or GetMhsid found a stage helper. helpID 0 means the server's
                // RecommendedBackerData is used.
                if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
                {
                    Hashtable npcData = null;
                    npcData = this.GetRecommendedBackerData(this.helpID);
                    this.NPCFriendBaseObj = UnityEngine.Object.Instantiate(this.NPCFriendBasePrefab);
                    this.NPCFriendBase = this.NPCFriendBaseObj.GetComponent<GoeNPCFriendBase>();
                    this.NPCFriendBase.SelectBacker = this;
                    this.NPCFriendBase.FunctionName = "TapFriendButton";
                    this.NPCFriendBase.SetMyData(npcData, this.helpID);
                }
            }
            if (this.FriendList != null && this.FriendList.Count != 0)
            {
                int i = 0;
                while (i < this.FriendList.Count)
                {
                    GameObject Base = UnityEngine.Object.Instantiate(this.FriendBasePrefab);
                    GoeFriendBase scr = Base.GetComponent<GoeFriendBase>();
                    scr.Parent = this;
                    scr.SelectBacker = this;
                    scr.FunctionName = "TapFriendButton";
                    scr.SetMyData((Hashtable)this.FriendList[i]);
                    scr.EnabledSet();
                    this.ScrList.Add(scr);
                    this.FriendBase.Add(Base);
                    // On low-performance devices, instantiation is spread over frames by a short
                    // wait after each entry.
                    if (GoeQualityManager.Instance.CheckLowPerformance())
                    {
                        yield return new WaitForSeconds(0.01f);
                    }
                    i++;
                }
            }
            // Sorting reorders only FriendBase; ScrList keeps creation order, so the two lists
            // line up by count but not by index.
            this.FriendBase = this.SortList(this.FriendBase);
        }
        else
        {
            foreach (GoeFriendBase scr in this.ScrList)
            {
                scr.SetAttribute();
                scr.SecondInit();
            }
            // The existing NPC entry is destroyed and rebuilt so it reflects the current helpID
            // and tutorial state. The null check that follows is therefore true whenever this
            // branch was taken.
            if (this.NPCFriendBaseObj != null)
            {
                UnityEngine.Object.DestroyObject(this.NPCFriendBaseObj);
                this.NPCFriendBaseObj = null;
            }
            if (!this.CheckTutorial())
            {
                if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
                {
                    if (this.NPCFriendBaseObj == null)
                    {
                        Hashtable npcData = null;
                        npcData = this.GetRecommendedBackerData(this.helpID);
                        this.NPCFriendBaseObj = UnityEngine.Object.Instantiate(this.NPCFriendBasePrefab);
                        this.NPCFriendBase = this.NPCFriendBaseObj.GetComponent<GoeNPCFriendBase>();
                        this.NPCFriendBase.SelectBacker = this;
                        this.NPCFriendBase.FunctionName = "TapFriendButton";
                        this.NPCFriendBase.SetMyData(npcData, this.helpID);
                    }
                }
            }
        }
        this.UpdateParamPanelChangeState();
        this.SetPos();
        // Row count for the scroll bar. In the horizontal layout two entries share a row, so 5
        // friends give 5/2 = 2, plus 1 for the odd one, making 3 rows. The NPC entry, when shown,
        // adds one more row.
        int cnt = this.FriendList.Count;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            int num = cnt / 2;
            if (cnt % 2 == 1)
            {
                num++;
            }
            cnt = num;
        }
        if (!this.CheckTutorial())
        {
            if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
            {
                cnt++;
            }
        }
        // During the tutorial, dragging and the sort button are disabled so the list stays fixed.
        if (this.CheckTutorial())
        {
            this.DraggablePanel.enabled = false;
        }
        else
        {
            this.DraggablePanel.enabled = true;
        }
        if (this.CheckTutorial())
        {
            this.SortButton.SetActive(false);
        }
        else
        {
            this.SortButton.SetActive(true);
        }
        this.Range.rangePos = this.RangePos[this.GUIType];
        this.Range.rangeSize = this.RangeSize[this.GUIType];
        base.StartCoroutine(this.WaitReposition(cnt));
        yield break;
    }

    /// <summary>
    /// Finishes layout once the entries are placed. It sets the NPC's range height per layout,
    /// waits a fixed update, recomputes range limits, configures the scroll bar, waits again, and
    /// only then re-enables range checking and clears NowSort.
    /// </summary>
    private IEnumerator WaitReposition(float total)
    {
        if (!this.CheckTutorial())
        {
            if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
            {
                if (this.GUIType == 0)
                {
                    this.NPCFriendBase.RangeGUI.yScale = 227f;
                }
                else
                {
                    this.NPCFriendBase.RangeGUI.yScale = 357f;
                }
            }
        }
        yield return new WaitForFixedUpdate();
        this.Range.ResetOriginPos();
        this.Range.SetLimitClear();
        this.Range.SetLimitPos();
        // Visible rows per screen: 3 in the horizontal layout and 5 otherwise, passed to the
        // scroll bar with the total row count.
        int max = 3;
        if (GoeSceneManager.Instance.ScreenAcpect != GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            max = 5;
        }
        this.ScrollBarController.SetScrollBar(this.Offset.transform, this.ScrollBar, max, total, false, this.Range.GetLimitPos(false));
        yield return new WaitForFixedUpdate();
        this.Range.StopCheckRange = false;
        this.NowSort = false;
        // Last step of every rebuild; it re-hides the list if ChangeScreenRotation had to show it.
        this.WaitDisabledSelectBacker();
        yield break;
    }

    /// <summary>
    /// NowActive 0 means the list was activated only so its coroutines could run. Setting NowActive
    /// back to 1 before disabling ensures later calls do nothing.
    /// </summary>
    private void WaitDisabledSelectBacker()
    {
        if (this.NowActive == 0)
        {
            this.NowActive = 1;
            this.DisabledSelectBacker();
        }
    }

    /// <summary>
    /// A stage id of 0 or less means there is nothing to list, so no coroutine starts and only the
    /// temporary activation is undone.
    /// </summary>
    public void SetFriend()
    {
        if (GoeDynamicStatusManager.Instance.SelectStageID <= 0)
        {
            this.WaitDisabledSelectBacker();
            return;
        }
        this.helpID = this.GetMhsid();
        base.StartCoroutine(this.CreateFriendList());
    }

    /// <summary>
    /// Local position for an entry under Offset. In layout 0, odd indices shift right by H_Interval
    /// and every pair drops one V_Interval: index 3 gives x 188+376=564 and y -65+1*(-125)=-190.
    /// Layout 1 uses one column, so y is -65+index*(-125). When the NPC entry is shown, every
    /// friend moves down by NPC_Interval.
    /// </summary>
    private Vector3 CreatePos(int index, bool isNPC)
    {
        Vector3 pos = Vector3.zero;
        if (isNPC)
        {
            pos = this.StartNPCPos[this.GUIType];
        }
        else
        {
            pos = this.StartPos[this.GUIType];
            if (this.GUIType == 0)
            {
                if (index % 2 == 1)
                {
                    pos.x += this.H_Interval;
                }
                pos.y += index / 2 * this.V_Interval;
            }
            else
            {
                pos.y += index * this.V_Interval;
            }
            if (!this.CheckTutorial())
            {
                if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
                {
                    pos.y += this.NPC_Interval[this.GUIType];
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// True only while a tutorial is running and its step comes before TtrialsResultWindow.
    /// </summary>
    private bool CheckTutorial()
    {
        return !(!this.sManager.sTutorialManager.IsTutorial) && this.sManager.sTutorialManager.TutorialsType < GoeTutorialManager.TutorialsNoDefine.TtrialsResultWindow;
    }

    /// <summary>
    /// Parents each entry under Offset and positions it. Friends are placed in FriendBase order, so
    /// a fresh sort changes their layout.
    /// </summary>
    private void SetPos()
    {
        if (!this.CheckTutorial())
        {
            if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
            {
                if (this.NPCFriendBaseObj != null)
                {
                    this.NPCFriendBaseObj.transform.parent = this.Offset.transform;
                    this.NPCFriendBaseObj.transform.localPosition = this.CreatePos(0, true);
                    this.NPCFriendBaseObj.transform.localScale = Vector3.one;
                }
            }
        }
        for (int i = 0; i < this.FriendBase.Count; i++)
        {
            GameObject Base = (GameObject)this.FriendBase[i];
            Base.transform.parent = this.Offset.transform;
            Base.transform.localScale = Vector3.one;
            Base.transform.localPosition = this.CreatePos(i, false);
        }
    }

    /// <summary>
    /// Finds the job id (jid) that Mejpsh assigns to the selected stage; if several entries match,
    /// the last one wins. It then returns a helper id from mst_helper_sp for that job, or 0 if
    /// there is no entry.
    /// </summary>
    private int GetMhsid()
    {
        int mhsid = 0;
        int mjpid = 0;
        this.MejpshList = GoeDynamicStatusManager.Instance.Mejpsh;
        if (this.MejpshList != null && this.MejpshList.Count != 0)
        {
            for (int i = 0; i < this.MejpshList.Count; i++)
            {
                Hashtable mejpsh = (Hashtable)this.MejpshList[i];
                int sid = (int)mejpsh["sid"];
                if (sid == GoeDynamicStatusManager.Instance.SelectStageID)
                {
                    mjpid = (int)mejpsh["jid"];
                }
            }
        }
        if (mjpid == 0)
        {
            return 0;
        }
        GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_helper_sp");
        int cLevel = GoeUserStatusManager.Instance.GetLevel();
        // Walks the table rows in order, keeping the id of each row with this job, and stops at
        // the first row whose level is at least the player's. With rows at levels 10, 20 and 30,
        // player level 15 picks the level-20 row, and player level 40 falls through to the
        // level-30 row.
        for (int i = 0; i < table.GetDataCount(); i++)
        {
            int job_id = table.GetIntFromIndex(i, "job_id");
            if (job_id == mjpid)
            {
                int level = table.GetIntFromIndex(i, "level");
                mhsid = table.GetIntFromIndex(i, "id");
                if (cLevel <= level)
                {
                    break;
                }
            }
        }
        return mhsid;
    }

    /// <summary>
    /// Re-lays out the list for a new orientation. A hidden list is activated first, because
    /// coroutines cannot start on an inactive GameObject, and NowActive 0 tells
    /// WaitDisabledSelectBacker to hide it again afterwards.
    /// </summary>
    public void ChangeScreenRotation()
    {
        if (!base.gameObject.activeSelf)
        {
            this.EnabledSelectBacker();
            this.NowActive = 0;
        }
        else
        {
            this.NowActive = 1;
        }
        base.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
        this.GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect != GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            this.GUIType = 1;
        }
        this.Offset.transform.localPosition = this.OffsetDefaultPos[this.GUIType];
        // Range checking stays off until WaitReposition turns it back on after the new layout
        // settles.
        this.Range.StopCheckRange = true;
        this.Range.reMove = false;
        if (this.NPCFriendBase != null)
        {
            this.NPCFriendBase.ChangeScreenRotation();
        }
        this.SetFriend();
    }

    /// <summary>
    /// Destroys all entries when asked to or when the manager flagged the helper list as stale. The
    /// flag is consumed here. An emptied FriendBase makes the next CreateFriendList take the
    /// rebuild branch, which also clears ScrList.
    /// </summary>
    public void ResetList(bool isDestroy)
    {
        if (GoeDynamicStatusManager.Instance.ResetHelperList)
        {
            GoeDynamicStatusManager.Instance.ResetHelperList = false;
            isDestroy = true;
        }
        if (isDestroy)
        {
            for (int i = 0; i < this.FriendBase.Count; i++)
            {
                UnityEngine.Object.DestroyObject((GameObject)this.FriendBase[i]);
            }
            this.FriendBase.Clear();
            UnityEngine.Object.DestroyObject(this.NPCFriendBaseObj);
            this.NPCFriendBaseObj = null;
        }
        this.Offset.transform.localPosition = this.OffsetDefaultPos[this.GUIType];
    }

    public void StopBaseMove()
    {
        this.Range.reMove = false;
        this.DragArea.enabled = false;
    }

    public void StartBaseMove()
    {
        this.DragArea.enabled = true;
        if (this.FriendBase.Count > 0)
        {
            foreach (GoeFriendBase scr in this.ScrList)
            {
                scr.SetAttribute();
                scr.SecondInit();
            }
        }
        if (this.NPCFriendBase != null)
        {
            this.NPCFriendBase.FriendBase.SetAttribute();
            this.NPCFriendBase.FriendBase.SecondInit();
        }
    }

    /// <summary>
    /// Entry point that each friend entry is given by name through FunctionName. Taps are ignored
    /// while resuming or outside the SELECT_BACKER phase.
    /// </summary>
    public void TapFriendButton()
    {
        if (this.sManager.IsResume)
        {
            return;
        }
        if (this.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_BACKER)
        {
            return;
        }
        this.sManager.sBattle.TapFriendButton();
    }

    /// <summary>
    /// Cycles SortType through 0 (attack), 1 (HP) and 2 (the GoeDressSortClass order) and saves the
    /// choice. NowSort blocks further taps until SortHelperList finishes.
    /// </summary>
    public void TapSortButton()
    {
        if (this.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_BACKER)
        {
            return;
        }
        if (this.NowSort)
        {
            return;
        }
        this.NowSort = true;
        this.SortType++;
        if (this.SortType >= 3)
        {
            this.SortType = 0;
        }
        this.UpdateParamPanelChangeState();
        GoeUserStatusManager.Instance.SetSortHelperType(this.SortType);
        base.StartCoroutine(this.SortHelperList());
    }

    /// <summary>
    /// SortType 2 hides the update label and switches every param panel to type 0; the other sorts
    /// only show the update label. The NPC entry is handled separately from the friends.
    /// </summary>
    private void UpdateParamPanelChangeState()
    {
        if (this.SortType == 2)
        {
            if (this.NPCFriendBase != null)
            {
                this.NPCFriendBase.FriendBase.UpdateUpdateLabel(false);
            }
            if (this.NPCFriendBase != null)
            {
                this.NPCFriendBase.FriendBase.UpdateParamPanelType(0);
            }
            for (int j = 0; j < this.FriendBase.Count; j++)
            {
                GoeFriendBase friendBaseScript = (GoeFriendBase)this.ScrList[j];
                if (friendBaseScript != null)
                {
                    friendBaseScript.UpdateUpdateLabel(false);
                }
                if (friendBaseScript != null)
                {
                    friendBaseScript.UpdateParamPanelType(0);
                }
            }
        }
        else
        {
            if (this.NPCFriendBase != null)
            {
                this.NPCFriendBase.FriendBase.UpdateUpdateLabel(true);
            }
            for (int i = 0; i < this.FriendBase.Count; i++)
            {
                GoeFriendBase friendBaseScript = (GoeFriendBase)this.ScrList[i];
                if (friendBaseScript != null)
                {
                    friendBaseScript.UpdateUpdateLabel(true);
                }
            }
        }
    }

    /// <summary>
    /// Temporarily reparents the entries to this object and resets Offset, waits a fixed update,
    /// then sorts, repositions and rebuilds the range limits and scroll bar as WaitReposition does.
    /// </summary>
    private IEnumerator SortHelperList()
    {
        this.Range.StopCheckRange = true;
        this.Range.reMove = false;
        this.Offset.transform.localPosition = this.OffsetDefaultPos[this.GUIType];
        int i = 0;
        while (i < this.FriendBase.Count)
        {
            GameObject Base = (GameObject)this.FriendBase[i];
            Base.transform.parent = base.transform;
            i++;
        }
        yield return new WaitForFixedUpdate();
        this.FriendBase = this.SortList(this.FriendBase);
        this.SetPos();
        this.Range.rangePos = this.RangePos[this.GUIType];
        this.Range.rangeSize = this.RangeSize[this.GUIType];
        if (!this.CheckTutorial())
        {
            if (GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber > 0 || this.helpID != 0)
            {
                if (this.GUIType == 0)
                {
                    this.NPCFriendBase.RangeGUI.yScale = 227f;
                }
                else
                {
                    this.NPCFriendBase.RangeGUI.yScale = 357f;
                }
            }
        }
        yield return new WaitForFixedUpdate();
        // Row count for the scroll bar, computed here as a float with two entries per row in the
        // horizontal layout.
        float total = this.FriendBase.Count;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            float num = total / 2f;
            if (total % 2f == 1f)
            {
                num += 1f;
            }
            total = num;
        }
        this.Range.ResetOriginPos();
        this.Range.SetLimitClear();
        this.Range.SetLimitPos();
        int max = 3;
        if (this.GUIType == 1)
        {
            max = 5;
        }
        this.ScrollBarController.SetScrollBar(this.Offset.transform, this.ScrollBar, max, total, false, this.Range.GetLimitPos(false));
        yield return new WaitForFixedUpdate();
        this.Range.StopCheckRange = false;
        this.NowSort = false;
        yield break;
    }

    /// <summary>
    /// Sorts the given list in place and returns the same list, picking the comparer from SortType
    /// and setting ParamType. The button text and sprite arrays are also indexed by SortType, so it
    /// must be 0 to 2.
    /// </summary>
    private ArrayList SortList(ArrayList _list)
    {
        if (this.SortType == 2)
        {
            GoeDressSortClass gdrc = new GoeDressSortClass();
            _list.Sort(gdrc);
            this.ParamType = 1;
        }
        else if (this.SortType == 0)
        {
            GoeAtkSortClass gac = new GoeAtkSortClass();
            _list.Sort(gac);
            this.ParamType = 0;
        }
        else if (this.SortType == 1)
        {
            GoeHPSortClass ghc = new GoeHPSortClass();
            _list.Sort(ghc);
            this.ParamType = 0;
        }
        this.SortButtonLabel.text = GoeDataTableManager.Instance.GetText(this.SortButtonTextID[this.SortType]);
        this.SortButtonImage.spriteName = this.SortButtonName[this.SortType];
        return _list;
    }

    private void TapSkillPreViewMask()
    {
        if (this.NPCFriendBase != null)
        {
            this.NPCFriendBase.srcSkillPrevie.TouchSkillPreviewPause();
        }
    }

    /// <summary>
    /// Shortcut for helper id 0, which returns the server-provided recommended backer.
    /// </summary>
    private Hashtable GetRecommendedBackerData()
    {
        int hID = 0;
        return this.GetRecommendedBackerData(hID);
    }

    /// <summary>
    /// Builds friend-style data for the NPC entry from the hID row of mst_helper_sp, with fixed
    /// values for the fields the table does not hold. Equipment fields go through GetSetItemID and
    /// GetSetItemLevel so the table can defer to the player's own gear.
    /// </summary>
    private Hashtable GetRecommendedBackerData(int hID)
    {
        if (hID == 0)
        {
            return GoeDynamicStatusManager.Instance.RecommendedBackerData;
        }
        GoeTableData tData = GoeDataTableManager.Instance.GetTableData("mst_helper_sp");
        Hashtable projectInfo = new Hashtable
        {
            {
                "friend_cd",
                -1
            },
            {
                "user_name",
                tData.GetStringFromId(hID, "user_name")
            },
            {
                "title_name_id",
                0
            },
            {
                "atk",
                tData.GetIntFromId(hID, "atk")
            },
            {
                "hp",
                tData.GetIntFromId(hID, "hp")
            },
            {
                "friend_flg",
                2
            },
            {
                "get_point",
                0
            },
            {
                "level",
                tData.GetIntFromId(hID, "level")
            },
            {
                "job_id",
                tData.GetIntFromId(hID, "job_id")
            },
            {
                "skill_level",
                tData.GetIntFromId(hID, "skill_level")
            },
            {
                "weapon_id",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetWeaponItemId(), "weapon_id", hID, tData)
            },
            {
                "weapon_level",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetWeaponItemId(), "weapon_level", hID, tData)
            },
            {
                "acce_id",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetAcceItemId(), "acce_id", hID, tData)
            },
            {
                "acce_level",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetAcceItemId(), "acce_level", hID, tData)
            },
            {
                "princess_id",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetPrincessItemId(), "princess_id", hID, tData)
            },
            {
                "princess_level",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetPrincessItemId(), "princess_level", hID, tData)
            },
            {
                "chara_p_acc1",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetPrincessAcceItemId(0), "chara_p_acc1", hID, tData)
            },
            {
                "chara_p_acc1_lv",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetPrincessAcceItemId(0), "chara_p_acc1_lv", hID, tData)
            },
            {
                "chara_p_acc2",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetPrincessAcceItemId(1), "chara_p_acc2", hID, tData)
            },
            {
                "chara_p_acc2_lv",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetPrincessAcceItemId(1), "chara_p_acc2_lv", hID, tData)
            },
            {
                "chara_sup",
                this.GetSetItemID(GoeUserStatusManager.Instance.GetSupporterItemId(), "chara_sup", hID, tData)
            },
            {
                "chara_sup_lv",
                this.GetSetItemLevel(GoeUserStatusManager.Instance.GetSupporterItemId(), "chara_sup_lv", hID, tData)
            }
        };
        return projectInfo;
    }

    /// <summary>
    /// A table value of -1 means the player's own equipped item id, iID, is used instead.
    /// </summary>
    private int GetSetItemID(int iID, string key, int hID, GoeTableData data)
    {
        int id = data.GetIntFromId(hID, key);
        if (id == -1)
        {
            return iID;
        }
        return id;
    }

    /// <summary>
    /// A table value of -1 means the level of the player's own item is used, or 0 when the player
    /// has no such item (iID of 0 or less).
    /// </summary>
    private int GetSetItemLevel(int iID, string key, int hID, GoeTableData data)
    {
        int level = data.GetIntFromId(hID, key);
        if (level == -1)
        {
            if (iID <= 0)
            {
                return 0;
            }
            GoeInventoryInfo iInfo = GoeUserStatusManager.Instance.GetItemInfo(iID);
            return iInfo.itemLevel;
        }
        return level;
    }

    /// <summary>
    /// Reactivates the GameObject before the panels, camera, drag area and each friend entry are
    /// re-enabled.
    /// </summary>
    public void EnabledSelectBacker()
    {
        base.gameObject.SetActive(true);
        this.DragArea.enabled = true;
        this.ViewCamera.enabled = true;
        this.MainPanel.enabled = true;
        this.LabelPanel.enabled = true;
        if (this.ScrList != null)
        {
            for (int i = 0; i < this.ScrList.Count; i++)
            {
                GoeFriendBase scr = (GoeFriendBase)this.ScrList[i];
                scr.EnabledFriendBase();
            }
        }
        this.Offset.SetActive(true);
    }

    /// <summary>
    /// Disables everything and deactivates the GameObject last, so no coroutine on this object can
    /// keep running afterwards.
    /// </summary>
    public void DisabledSelectBacker()
    {
        this.DragArea.enabled = false;
        this.ViewCamera.enabled = false;
        this.MainPanel.enabled = false;
        this.LabelPanel.enabled = false;
        if (this.ScrList != null)
        {
            for (int i = 0; i < this.ScrList.Count; i++)
            {
                GoeFriendBase scr = (GoeFriendBase)this.ScrList[i];
                scr.DisabledFriendBase();
            }
        }
        this.Offset.SetActive(false);
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts hidden with NowActive 1, so the first layout does not toggle visibility, and restores
    /// the sort order the player last chose.
    /// </summary>
    private void Awake()
    {
        this.NowActive = 1;
        this.SortType = GoeUserStatusManager.Instance.SortHelperType;
        this.Viewport.sourceCamera = GoeSceneManager.Instance.UICamera;
        this.DisabledSelectBacker();
        this.GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect != GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            this.GUIType = 1;
        }
        this.SkillPreViewMask.SetActive(false);
    }

    public GameObject FriendBasePrefab;

    public GameObject NPCFriendBasePrefab;

    public GameObject Offset;

    public BoxCollider DragArea;

    public Camera ViewCamera;

    public GameObject SortButton;

    public GameObject SkillPreViewMask;

    public GameObject SkillPreViewRoot;

    private GameObject NPCFriendBaseObj;

    public GoeRangeSpecification Range;

    public GoeStageSelectManager sManager;

    public UIScrollBar ScrollBar;

    public GoeScrollBarController ScrollBarController;

    public UIDraggablePanel DraggablePanel;

    public BriterenScreenRotationStretch OffsetStretch;

    public UILabel StageLabel;

    public UILabel SortButtonLabel;

    public UISprite SortButtonImage;

    public GoeMaskAnimation ma;

    public UIViewport Viewport;

    [HideInInspector]
    public GoeNPCFriendBase NPCFriendBase;

    private ArrayList FriendList;

    private ArrayList MejpshList;

    /// <summary>
    /// Entry GameObjects in sorted display order.
    /// </summary>
    private ArrayList FriendBase = new ArrayList();

    /// <summary>
    /// GoeFriendBase scripts in creation order, with the same count as FriendBase.
    /// </summary>
    private ArrayList ScrList = new ArrayList();

    /// <summary>
    /// The arrays below are indexed by GUIType: 0 for the horizontal layout, 1 otherwise.
    /// </summary>
    private Vector2[] RangePos = new Vector2[]
	{
		new Vector2(370f, -190f),
		new Vector2(190f, -350f)
	};

    private Vector2[] RangeSize = new Vector2[]
	{
		new Vector2(800f, 430f),
		new Vector2(400f, 620f)
	};

    private Vector3[] OffsetDefaultPos = new Vector3[]
	{
		new Vector3(-400f, 3200f, -400f),
		new Vector3(-190f, 4330f, -400f)
	};

    private Vector3[] StartNPCPos = new Vector3[]
	{
		new Vector3(372f, -115f, 2000f),
		new Vector3(188f, -180f, 2000f)
	};

    private Vector3[] StartPos = new Vector3[]
	{
		new Vector3(188f, -65f, 2000f),
		new Vector3(188f, -65f, 2000f)
	};

    private int[] NPC_Interval = new int[]
	{
		-200,
		-335
	};

    private int H_Interval = 376;

    private int V_Interval = -125;

    /// <summary>
    /// 0 while ChangeScreenRotation has activated a hidden list that must be hidden again after
    /// layout.
    /// </summary>
    private int NowActive = 1;

    private int SortType;

    private int ParamType;

    private string[] SortButtonName = new string[]
	{
		"bt_sort02",
		"bt_sort03",
		"bt_sort01"
	};

    private int[] SortButtonTextID = new int[]
	{
		2002089,
		2002090,
		2002091
	};

    private int GUIType;

    public Hashtable SelectFriendData;

    public UIPanel MainPanel;

    public UIPanel LabelPanel;

    private int type;

    private float Cnt;

    private bool NowSort;

    /// <summary>
    /// Helper id from GetMhsid for the selected stage; a non-zero value forces the NPC entry to be
    /// shown.
    /// </summary>
    private int helpID;
}
