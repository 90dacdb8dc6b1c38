/*
 * Drives a scrolling ranking list and its 3D avatars. Awake starts the item list with three preset
 * top items. UpdateUIViewData grows the list with copies of a template or hides the surplus, lays
 * the items out, wires dragging and button targets, and turns each Hashtable row into display
 * values with tie-adjusted ranks. For the first two rows it reuses or rebuilds princess and
 * soldier avatars; fields cached per slot decide when an avatar must be destroyed by name. Update
 * runs every frame: it measures the vertical extent of the active items, hides far-off items in
 * long lists and sets the scrollbar from the drag camera's height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenRankingSubViewChildList : MonoBehaviour
{
    public Camera draggableCamera;
    public GameObject listItemParent;
    public GameObject listItemObjectRef;
    public List<GameObject> scrollPanelItemList;
    public UIScrollBar scrollBarPos;

    public GameObject ScrollAreaObj;
    public GameObject ListViewObj;
    /// <summary>
    /// The ancestor six levels above this object; it receives every list item's status-button
    /// message, so Awake needs at least six parents in the hierarchy.
    /// </summary>
    private GameObject topParent;

    /// <summary>
    /// Must hold three assigned items; Awake puts them at list indexes 0 to 2, and layout never
    /// moves them.
    /// </summary>
    public GameObject[] top3Items = new GameObject[3];
    public Vector3 firstItemCameraCenterPos = new Vector3(0f, -45f, 0f);
    public Vector3 itemOffset = new Vector3(0f, -130f, 0f);
    public Vector3 itemOffsetAdjust = new Vector3(215f, 0, 0f);
    public Vector3 camreaRefLocalPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Row count from the last UpdateUIViewData call (10 before the first call); Update uses it to
    /// limit culling and to protect the list ends.
    /// </summary>
    public int dataCount = 10;

    /// <summary>
    /// Recomputed every frame by Update: the top and bottom edges of the active items, the camera's
    /// offset from the first item, and the scrollable distance.
    /// </summary>
    public float startPos;
    public float endYPos;
    public float movePos;
    public float moveRange;

    public BriterenAvatar avaPrincess;
    public BriterenAvatar avaSolider;

    // キャッシュ値保存用
    private int p_ItemI_1 = -1;
    private int p_accse1_1 = -1;
    private int p_accse2_1 = -1;
    private int s_weapon_1 = -1;
    private int s_Job_1 = -1;
    private int s_skillLv_1 = -1;

    private int p_ItemI_2 = -1;
    private int p_accse1_2 = -1;
    private int p_accse2_2 = -1;
    private int s_weapon_2 = -1;
    private int s_Job_2 = -1;
    private int s_skillLv_2 = -1;
    
    /// <summary>
    /// Each of these per-slot tables is indexed by row 0 or 1; the H tables apply to horizontal
    /// layout and the V tables to vertical layout.
    /// </summary>
    private Vector3[] avataLocalPosition_PrincessH = new Vector3[]
    {
        new Vector3(-50f, -215f, -100f),
        new Vector3(-50f, -215f, -100f),
    };
	
    private Vector3[] avataLocalPosition_SoliderH = new Vector3[]
    {
        new Vector3(50f, -140f, -230f),
        new Vector3(50f, -140f, -230f),
    };
	
    private Vector3[] avataLocalRotation_PrincessH = new Vector3[]
    {
        new Vector3(0f,145f,0f),
        new Vector3(0,145f,0),
    };

    private Vector3[] avataLocalRotation_SoliderH = new Vector3[]
    {
        new Vector3(0f,140f,0),
        new Vector3(0f,140f,0),
    };
	
    private float[] avataScaleH = new float[]
    {
        100,
        100,
    };
    
    private Vector3[] avataLocalPosition_PrincessV = new Vector3[]
    {
        new Vector3(-60f, -215f, -100f),
        new Vector3(-60f, -215f, -100f),
    };

    private Vector3[] avataLocalPosition_SoliderV = new Vector3[]
    {
        new Vector3(40f, -145f, -220f),
        new Vector3(40f, -145f, -220f),
    };
	
    private Vector3[] avataLocalRotation_PrincessV = new Vector3[]
    {
        new Vector3(0f,145f,0),
        new Vector3(0f,145f,0),
    };

    private Vector3[] avataLocalRotation_SoliderV = new Vector3[]
    {
        new Vector3(0f,140f,0),
        new Vector3(0f,140f,0),
    };
	
    private float[] avataScaleV = new float[]
    {
        100,
        100,
    };

    void Awake()
    {
        // The list always starts with the three preset top items; templates added later follow
        // them.
        scrollPanelItemList = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            scrollPanelItemList.Add(top3Items[i]);
        }

        topParent = this.transform.parent.parent.parent.parent.parent.parent.gameObject;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (scrollBarPos == null) return;
        if (scrollPanelItemList == null || scrollPanelItemList.Count == 0) return;
        //!< start 最上部と最下部の値を求める。
        for (int i = 0; i < scrollPanelItemList.Count; i++)
        {
            // Inactive items do not count toward the extent.
            if (!scrollPanelItemList[i].gameObject.active) continue;
            BoxCollider box = scrollPanelItemList[i].GetComponent<BoxCollider>();
            // Each item spans half its collider height above and below its local y. For example, y
            // -100 with size 130 spans -165 to -35. Item 0 seeds both ends before the others widen
            // them.
            float yMax = box.transform.localPosition.y + box.size.y / 2f;
            float yMin = box.transform.localPosition.y - box.size.y / 2f;

            if (i == 0)
            {
                startPos = yMax;
                endYPos = yMin;
            }

            if (yMax > startPos)
            {
                startPos = yMax;
            }

            if (yMin < endYPos)
            {
                endYPos = yMin;
            }
        }

        //!< カメラの視野値からitemの表示非表示を行います
        if (scrollPanelItemList.Count > 8 )
        {
            // Culling only runs for lists of more than 8 items, and only rows below dataCount are
            // touched.
            for (int i = 0; i < scrollPanelItemList.Count; i++)
            {
                if (i >= dataCount)
                {
                    continue;
                }

                // Items more than 500 below or 700 above the camera are hidden. With the camera at
                // y -1000, an item at -1600 is hidden and one at -400 is shown.
                if (scrollPanelItemList[i].gameObject.transform.localPosition.y < draggableCamera.transform.localPosition.y - 500 ||
                    scrollPanelItemList[i].gameObject.transform.localPosition.y > draggableCamera.transform.localPosition.y + 700)
                {
                    // The first two and last two data items are never hidden by culling, so the
                    // extent computed above always includes the list ends.
                    if (i > 1 && i < dataCount - 2)
                    {
                        scrollPanelItemList[i].SetActive(false);
                    }
                }
                else
                {
                    scrollPanelItemList[i].SetActive(true);
                }
            }
        }

        // movePos is how far the camera has moved below the first item's centre. moveRange is the
        // content height minus the visible height, taken from ScrollAreaObj's y scale.
        float cameraValue = draggableCamera.transform.localPosition.y;

        movePos = firstItemCameraCenterPos.y - cameraValue;
        moveRange = startPos - endYPos - ScrollAreaObj.transform.localScale.y;

        // For example, with an extent from 0 to -2000 and a visible height of 800, moveRange is
        // 1200 and the bar size is 0.4. A camera at y -645 gives movePos -45 - (-645) = 600, which
        // sets the scroll value to 0.5.
        if (moveRange > 0)
        {
            float viewRange = ScrollAreaObj.transform.localScale.y / (startPos - endYPos);
            scrollBarPos.gameObject.SetActiveRecursively(true);

            if (moveRange <= 0)
            {
                scrollBarPos.scrollValue = 0.5f;
                scrollBarPos.barSize = 1;
            }
            else
            {
                scrollBarPos.barSize = viewRange;
                scrollBarPos.scrollValue = Mathf.Abs(movePos) / moveRange;
                if (movePos < 0)
                {
                    scrollBarPos.scrollValue = 0;
                }
            }
        }
        else
        {
            // When all content fits the visible area, the scrollbar is hidden entirely.
            scrollBarPos.gameObject.SetActiveRecursively(false);
        }
        //!< end
    }

    /// <summary>
    /// リストビューのアイテムの内容の表示更新
    /// </summary>
    public void UpdateUIViewData(ref System.Collections.ArrayList refData, GoeRankingScene.RANKING_SUBVIEW_TYPE subviewType)
    {
        // Data is null or a list of Hashtable rows; null counts as zero rows, so every item is
        // hidden and no row is parsed.
        System.Collections.ArrayList data = refData;
        dataCount = (data != null) ? data.Count : 0;

        int scrollPanelItemListCount = scrollPanelItemList.Count;
        // More rows than items: new copies of listItemObjectRef are added until there is one item
        // per row.
        if (dataCount > scrollPanelItemListCount)
        {
            for (int j = scrollPanelItemListCount; j < dataCount; j++)
            {
                GameObject subViewListItemObj = Instantiate(listItemObjectRef);
                subViewListItemObj.transform.parent = listItemParent.transform;
                subViewListItemObj.name = "childItem" + j;

                scrollPanelItemList.Add(subViewListItemObj);
            }
        }
        else
        {
            // Otherwise items below dataCount are activated and marked valid, and the rest are
            // hidden and marked invalid. Every item needs a GoeRankingSubViewChildListItem
            // component.
            for (int j = scrollPanelItemList.Count - 1; j >= 0; j--)
            {
                GameObject subViewListItemObj = scrollPanelItemList[j];
                subViewListItemObj.active = true;
                GoeRankingSubViewChildListItem subWProfile = subViewListItemObj.GetComponent<GoeRankingSubViewChildListItem>();

                if (j < dataCount)
                {
                    scrollPanelItemList[j].SetActive(true);
                    subWProfile.isValid = true;
                }
                else
                {
                    subWProfile.isValid = false;
                    subViewListItemObj.SetActive(false);
                }
            }
        }

        for (int i = 0; i < dataCount; i++)
        {
            GameObject item = scrollPanelItemList[i];
            // Items 0 to 2 keep their preset placement; later items take the template's rotation
            // and scale and are placed relative to it.
            if (i >= 3)
            {
                item.transform.parent = listItemParent.transform;
                item.transform.localRotation = listItemObjectRef.transform.localRotation;
                item.transform.localScale = listItemObjectRef.transform.localScale;
                //縦横で挙動が違う Horizonal の場合(横は特殊な描画設計です)
                if( IsHorizontal() )
                {
                    // Two columns in horizontal layout: (i - 2) / 2 is integer division, so i=3 is
                    // row 0 right, i=4 row 1 left and i=5 row 1 right. Each row steps by
                    // itemOffset, and itemOffsetAdjust moves the item left or right.
                    if (i % 2 == 0)
                    {
                        //2,4,6...
                        item.transform.localPosition = listItemObjectRef.transform.localPosition + itemOffset * ((i - 2) / 2) - itemOffsetAdjust;
                    }
                    else
                    {
                        //3,5,7...
                        item.transform.localPosition = listItemObjectRef.transform.localPosition + itemOffset * ((i - 2) / 2 ) + itemOffsetAdjust;
                    }
                }
                //Vertical
                else
                {
                    // Vertical layout stacks items below item 2, so i=5 sits 3 × itemOffset (-390
                    // in y) below it.
                    item.transform.localPosition = scrollPanelItemList[2].transform.localPosition + itemOffset * (i - 2);
                }
            }
        }

        //各リストアイテムのドラック用カメラのイベントハンドリング設定
        for (int j = 0; j < dataCount; j++)
        {
            // Each shown item drags the shared camera and sends its status button to topParent;
            // both components must be present on every item.
            GameObject item = scrollPanelItemList[j];
            GameObject PrvNextItem0 = item;
            GameObject PrvNextItem1 = item;
            if (j + 2 < scrollPanelItemList.Count)
            {
                PrvNextItem0 = scrollPanelItemList[j + 2];
            }

            if (j - 2 >= 0)
            {
                PrvNextItem1 = scrollPanelItemList[j - 2];
            }


            UIDragCamera drag = item.GetComponent<UIDragCamera>();
            drag.draggableCamera = draggableCamera.GetComponent<UIDraggableCamera>();

            GoeRankingSubViewChildListItem profile = item.GetComponent<GoeRankingSubViewChildListItem>();
            profile.GoToStatusUIButtonMessage.target = topParent;
        }

        // Ties share a rank and the next distinct value skips ahead. For values 500, 400, 400, 300
        // the ranks become 1, 2, 2, 4.
        if (data != null)
        {
            int viewRanking = 0;
            long viewScoreValue = 0;
            int skipRankCount = 1;

            for (int dataIndex = 0; dataIndex < data.Count; dataIndex++)
            {
                //!< データにある分だけ表示
                GameObject item = scrollPanelItemList[dataIndex];
                GoeRankingSubViewChildListItem profile = item.GetComponent<GoeRankingSubViewChildListItem>();

                Hashtable hashData = (Hashtable)data[dataIndex];
                int rank = (int)hashData["rank"];
                int friendcode = (int)hashData["friend_cd"];
                long value = 0;
                // The score may arrive boxed as int or long, and unboxing needs the exact type, so
                // the type is checked before the cast.
                if (hashData["value"].GetType() == typeof(int))
                {
                    value = (int)hashData["value"];
                }
                else
                {
                    value = (long)hashData["value"];
                }

                // A value equal to the previous row's value takes the previous rank and raises
                // skipRankCount, so the next distinct value lands that many places lower.
                if (dataIndex > 0 && viewScoreValue == value)
                {
                    rank = viewRanking;
                    ++skipRankCount;
                }
                else
                {
                    // Server ranks of 100 or more keep their own number unless the friend
                    // limit-ranking view is active.
                    if (rank < 100 || GoeRankingScene.Instance._activeSubViewType == GoeRankingScene.RANKING_SUBVIEW_TYPE.LimitRanking_Friend)
                    {
                        rank = viewRanking + skipRankCount;
                        skipRankCount = 1;
                    }
                }

                viewRanking = rank;
                viewScoreValue = value;

                Hashtable hashCharaData = (Hashtable)hashData["chara_data"];
                string userName = (string)hashData["user_name"];
                int careHarajobId = (int)hashCharaData["chara_job"];

                int charaLv = (int)hashCharaData["chara_level"];
                int princessItem = (int)hashCharaData["chara_princess"];
                int weaponItem = (int)hashCharaData["chara_weapon"];
                int accseItem1 = (int)hashCharaData["chara_p_acc1"];
                int accseItem2 = (int)hashCharaData["chara_p_acc2"];
				
				//!< スキルレベル
                int skill_level = 5;
                // Rows without "chara_skill_lv" use skill level 5.
                if( hashCharaData.Contains("chara_skill_lv") == true )
                {
                    skill_level = (int)hashCharaData["chara_skill_lv"];
                }
				
                int titleId = (int)hashData["title_name_id"];

                //legacy
                if (titleId < 1000)
                {
                    // For example, a title id of 12 becomes 10012.
                    titleId = titleId + 10000; //ID変換
                }

                // A LimitRankingDataID of 0 means an ordinary ranking; any other value adds party
                // members and the "per" texts to the entry.
                if (GoeDynamicStatusManager.Instance.LimitRankingDataID == 0)
                {
                    profile.SetListItemValue(userName, value, rank, charaLv, careHarajobId, friendcode, titleId);
                }
                else
                {
                    int charaPartyID0 = 0;
                    int charaPartyID1 = 0;
                    int charaPartyID2 = 0;
                    int charaPartyID3 = 0;
                    // The player's own row at index 100, or with a rank above 100, takes its party
                    // from the saved character. This needs partyNpcIds to have at least four
                    // entries; a null array leaves all four ids at 0.
                    if (friendcode == GoeUserStatusManager.Instance.GetFriendCode() && (dataIndex == 100 || rank > 100))
                    {
                        //自分のPartyはセーブデータから取得
                        GoeCharacterInfo charaIfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
                        if (charaIfo.partyNpcIds != null)
                        {
                            charaPartyID0 = charaIfo.partyNpcIds[0];
                            charaPartyID1 = charaIfo.partyNpcIds[1];
                            charaPartyID2 = charaIfo.partyNpcIds[2];
                            charaPartyID3 = charaIfo.partyNpcIds[3];
                        }
                    }
                    else
                    {
                        //他人のParty
                        charaPartyID0 = (int)hashCharaData["chara_party_1"];
                        charaPartyID1 = (int)hashCharaData["chara_party_2"];
                        charaPartyID2 = (int)hashCharaData["chara_party_3"];
                        charaPartyID3 = (int)hashCharaData["chara_party_4"];
                    }

                    // "per" is mapped through the scene to an index, and two text strings for that
                    // index are shown with the entry.
                    int userPer = (int)hashData["per"];
                    int charaPerID = GoeRankingScene.Instance.GetRankingIDIndex(userPer);
                    string perTxtID0 = GoeRankingScene.Instance.GetRankingIDTxt(charaPerID, 0);
                    string perTxtID1 = GoeRankingScene.Instance.GetRankingIDTxt(charaPerID, 1);

                    //自分自身のデーターがフレンド一覧に現れない時に補正をかける処理（PartyNPCIDなどのデーターがない）
                    if (friendcode == -1)
                    {
                        // Rows with friend code -1 get a fixed name and level, and each -1 field
                        // gets a fixed default id.
                        userName = "HERO";
                        charaLv = 500;
                        if (skill_level == -1)
                        {
                            skill_level = 5;
                        }

                        if (charaPartyID0 == -1)
                        {
                            charaPartyID0 = 1;
                        }
                        if (charaPartyID1 == -1)
                        {
                            charaPartyID1 = 2;
                        }
                        if (charaPartyID2 == -1)
                        {
                            charaPartyID2 = 3;
                        }
                        if (charaPartyID3 == -1)
                        {
                            charaPartyID3 = 4;
                        }
                        if (careHarajobId == -1)
                        {
                            careHarajobId = 1;
                        }
                        if (weaponItem == -1)
                        {
                            weaponItem = 18000;
                        }
                        if (princessItem == -1)
                        {
                            princessItem = 980000;
                        }
                    }

                    //limit ranking用
                    profile.SetLimitListItemValue(userName, value, rank, charaLv, careHarajobId, friendcode, titleId, charaPartyID0, charaPartyID1, charaPartyID2, charaPartyID3, perTxtID0, perTxtID1);
                }

                // Only rows 0 and 1 get avatars. Their names are a view-family prefix, a princess
                // or soldier suffix and the row index, so each view family and row has its own
                // pair.
                if (dataIndex < 2)
                {
                    //limitランキングみ
                    if (subviewType == GoeRankingScene.RANKING_SUBVIEW_TYPE.LimitRanking_OverAll || subviewType == GoeRankingScene.RANKING_SUBVIEW_TYPE.OverAll_OverAll)
                    {
                        // Overall views use the overall name prefix; every other view uses the
                        // friend prefix below.
                        string princessAvatarName = GoeRankingScene.RankingOverAllOverAllAvataName + GoeRankingScene.RankingAvataPrincessName;
                        string soliderAvatarName = GoeRankingScene.RankingOverAllOverAllAvataName + GoeRankingScene.RankingAvataSoliderName;
                        ChkDestroyPrincesAvata(dataIndex, princessItem, accseItem1, accseItem2, princessAvatarName + dataIndex);
                        ChkDestroysoliderAvata(dataIndex, weaponItem, skill_level, soliderAvatarName + dataIndex);

                        SetMainViewItemAvata(item, princessAvatarName + dataIndex, soliderAvatarName + dataIndex, princessItem, weaponItem, skill_level, IsHorizontal(), dataIndex, accseItem1, accseItem2);
                    }
                    else
                    {
                        //それ以外
                        string princessAvatarName = GoeRankingScene.RankingOverAllFriendAvataName + GoeRankingScene.RankingAvataPrincessName;
                        // The destroy checks run before SetMainViewItemAvata, so a changed avatar
                        // is gone before the lookup and gets rebuilt.
                        string soliderAvatarName = GoeRankingScene.RankingOverAllFriendAvataName + GoeRankingScene.RankingAvataSoliderName;

                        ChkDestroyPrincesAvata(dataIndex, princessItem, accseItem1, accseItem2, princessAvatarName + dataIndex);
                        ChkDestroysoliderAvata(dataIndex, weaponItem, skill_level, soliderAvatarName + dataIndex);

                        SetMainViewItemAvata(item, princessAvatarName + dataIndex, soliderAvatarName + dataIndex, princessItem, weaponItem, skill_level, IsHorizontal(), dataIndex, accseItem1, accseItem2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// アイテムIDを見て、同じなら変えないでそのままに、違ったらAvatarを消しに変更します
    /// </summary>
    /// <param name="i"></param>
    private void ChkDestroyPrincesAvata(int i, int item1, int item2, int item3, string name)
    {
        // Row 0 compares against slot 1 and row 1 against slot 2; any other index does nothing. A
        // change in any of the three ids destroys the named avatar, and the new ids are always
        // stored.
        if (i == 0)
        {
            if (item1 != p_ItemI_1 || item2 != p_accse1_1 || item3 != p_accse2_1)
            {
                GoeAvatarManager.Instance.DestroyAvatar(name);
            }
            p_ItemI_1 = item1;
            p_accse1_1 = item2;
            p_accse2_1 = item3;
        }
        else if (i == 1)
        {
            if (item1 != p_ItemI_2 || item2 != p_accse1_2 || item3 != p_accse2_2)
            {
                GoeAvatarManager.Instance.DestroyAvatar(name);
            }
            p_ItemI_2 = item1;
            p_accse1_2 = item2;
            p_accse2_2 = item3;
        }
    }

    /// <summary>
    /// アイテムIDを見て、同じなら変えないでそのままに、違ったらAvatarを消しに変更します
    /// </summary>
    /// <param name="i"></param>
    private void ChkDestroysoliderAvata(int i, int item1, int item2, string name)
    {
        // The job comes from the weapon id and is cached alongside the weapon and skill level; a
        // change in any of these triggers the destroy.
        int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(item1);

        if (i == 0)
        {
            if (item1 != s_weapon_1 || job != s_Job_1 || item2 != s_skillLv_1)
            {
                GoeAvatarManager.Instance.DestroyAvatar(name); // リスト更新の定型操作(ここで一々削除しないと、非アクティブに成っているモデルが表示されてしまいます。)
            }

            s_weapon_1 = item1;
            s_Job_1 = job;
            s_skillLv_1 = item2;
        }
        else if (i == 1)
        {
            if (item1 != s_weapon_2 || job != s_Job_2 ||  item2 != s_skillLv_2)
            {
                GoeAvatarManager.Instance.DestroyAvatar(name);
            }
            s_weapon_2 = item1;
            s_Job_2 = job;
            s_skillLv_2 = item2;
        }
    }

    /// <summary>
    /// Looks up each avatar by name and creates an empty one only when the lookup fails. If the
    /// princess cannot be created, the method returns before touching the soldier. The index must
    /// be 0 or 1 for the per-slot tables.
    /// </summary>
    public void SetMainViewItemAvata(GameObject parentObj, string princessAvatarName, string soliderAvatarName,
int pPrincessItemID, int pWeaponID, int pSkillLv, bool IsHorizontal, int index, int pAccseID1, int pAccseID2)
    {
        avaPrincess = GoeAvatarManager.Instance.GetAvatar(princessAvatarName);
		float avaScale = IsHorizontal ? avataScaleH[index] : avataScaleV[index];
		
        if (avaPrincess == null)
        {
            avaPrincess = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(princessAvatarName, pPrincessItemID, pAccseID1, pAccseID2);
        }

        // A failed creation leaves the avatar unparented and unplaced.
        if (avaPrincess == null)
        {
            return;
        }

        avaPrincess.myTransform.parent = parentObj.transform;
        avaPrincess.SetScale(avaScale, avaScale, 0.7f);
        avaPrincess.myTransform.localEulerAngles = IsHorizontal ? avataLocalRotation_PrincessH[index] : avataLocalRotation_PrincessV[index];
        avaPrincess.myTransform.localPosition =  IsHorizontal ? avataLocalPosition_PrincessH[index]:avataLocalPosition_PrincessV[index];
        avaPrincess.SetRendererLayer(8);

        int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(pWeaponID);
        avaSolider = GoeAvatarManager.Instance.GetAvatar(soliderAvatarName);

        if (avaSolider == null)
        {
            avaSolider = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(soliderAvatarName, job, pWeaponID, pSkillLv);
        }

        if (avaSolider == null)
        {
            return;
        }

        avaSolider.myTransform.parent = parentObj.transform;
        // Job 618 uses its own fixed scale and position instead of the per-slot values.
        if (job == 618)//!< タナトス
        {
            avaSolider.SetScale(60.0f, 60.0f, 0.7f);
        }
        else
        {
            avaSolider.SetScale(avaScale, avaScale, 0.7f);
        }

        //回転を格好いい状態に調整する為に必要となる調整値の取得
        Vector3 iniRotation = IsHorizontal ? avataLocalRotation_SoliderH[index] : avataLocalRotation_SoliderV[index];
        // The slot's y rotation is passed through the weapon-category table for this avatar's
        // battle controller; x and z come straight from the slot table.
        float iniTransRotY = GoeAvatarManager.Instance.GetInitialRotationFromWeaponCategoryTable(avaSolider.GetBattleController(), iniRotation.y);
        avaSolider.myTransform.localEulerAngles = new Vector3(iniRotation.x, iniTransRotY, iniRotation.z);

        //位置情報の調整(タナトスだけ、タナトス以下)
        if (job == 618)//!< タナトス
        {
            avaSolider.myTransform.localPosition = new Vector3(50f, -70f, -250f);
        }
        else
        {
            // Other jobs use the slot position plus the avatar's own status-view offset.
            Vector3 ofset = avaSolider.GetStatusViewOffset();

            avaSolider.myTransform.localPosition = (IsHorizontal ? avataLocalPosition_SoliderH[index] : avataLocalPosition_SoliderV[index]) + ofset;
        }
        avaSolider.SetRendererLayer(8);
    }

    /// <summary>
    /// Orientation always comes from GoeRankingScene's static IsHorizontal.
    /// </summary>
    private bool IsHorizontal()
    {
        return GoeRankingScene.IsHorizontal();
    }

}
