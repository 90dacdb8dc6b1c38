/*
 * Puts treasure-ship models on the stage-select map for stage events of type EventEnemy1 or
 * EventTreasure1, and animates ships stepping between stage icons. CreateTreasureShip collects the
 * event stage IDs, then a coroutine loads the ship avatars one at a time. A model created in this
 * pass is placed on a random free stage in its area. An avatar that already existed is put back at
 * its saved stage and queued to move to a new random stage. Nearly all shared state sits in tables
 * on sManager keyed by event ID or stage ID, and WaitCreateTreasureShip stays true until the
 * coroutine ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeTreasureShipController : MonoBehaviour {
    public GoeStageSelectManager sManager;
    /// <summary>
    /// Loop state shared between CreateTreasureShipModel and LoadTreasureShipModel: cnt is the
    /// position in the event list, ID the current event stage ID, and AreaID is ID / 100 (stage 305
    /// is in area 3).
    /// </summary>
    private BriterenAvatar ava;
    private int cnt;
    private int ID;
    private int AreaID;
    /// <summary>
    /// True only when the avatar was created in this pass; SetPosition uses it to choose between
    /// random placement and restoring the saved position.
    /// </summary>
    private bool ModelCreate;
    private bool LoadError;
    private Hashtable sData;
    /// <summary>
    /// Kept in step with sManager.MoveTreasureShip: SetPosition adds to all three together, and
    /// DecisionTreasureShipMove reads them by the same index.
    /// </summary>
    private ArrayList AreaIDList = new ArrayList();
    private ArrayList StageIDList = new ArrayList();
    private float TreasureShipZPos = -100f;
    /// <summary>
    /// Current step along each ship's path; shared by every ship in MoveTreasureShipFunction.
    /// </summary>
    private int MoveTreasureShipCount;
    
    /// <summary>
    /// During an unfinished tutorial no ships are made, and the wait flag is set false so nothing
    /// waits on creation.
    /// </summary>
    public void CreateTreasureShip()
    {
        if((GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) && sManager.sTutorialManager.IsTutorial)
        {
            sManager.WaitCreateTreasureShip = false;
            return;
        }
        sManager.WaitCreateTreasureShip = true;

        ArrayList list = new ArrayList();
        ArrayList StageEvent = GoeDynamicStatusManager.Instance.StageEventData;
        foreach (System.Collections.Hashtable data in StageEvent)
        {
            int tID = (int)data["stage_id"];
            int Type = (int)data["event_type"];
            
            // Only event stages with IDs below StartEventStageID are kept.
            if(tID >= GoeUserStatusManager.Instance.StartEventStageID)
                continue;
            
            if(Type == (int)NorvaLix.EventType.EventEnemy1 || Type == (int)NorvaLix.EventType.EventTreasure1)
            {
                list.Add(tID);
            }
        }

        StartCoroutine(CreateTreasureShipModel(list));
    }
    
    private IEnumerator CreateTreasureShipModel(ArrayList arr)
    {
        InitData();
        while (cnt < arr.Count)
        {
            ModelCreate = false;
            ID = (int)arr[cnt];
            AreaID = ID/100;
            
            // Events in areas that are not open, or above MaxAreaNum, are skipped without loading
            // a model.
            if(GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf(AreaID) == -1 || AreaID > GoeDynamicStatusManager.Instance.MaxAreaNum)
            {
                cnt++;
                continue;
            }
            
            LoadError = false;
            yield return StartCoroutine(LoadTreasureShipModel());
            
            // On a load error, LoadTreasureShipModel has already advanced cnt, so continue moves
            // on to the next event instead of retrying.
            if (LoadError){
                continue;
            }
            
            SetPosition();
            SetStatus();
            cnt++;
        }
        
        // Every ship restored at its saved stage gets a new target and path here, and
        // MaxMoveTreasureShipCount is rebuilt from zero as the longest path.
        if(sManager.MoveTreasureShip.Count != 0)
        {
            sManager.MaxMoveTreasureShipCount = 0;
            for(int i = 0; i < sManager.MoveTreasureShip.Count; i++)
                DecisionTreasureShipMove((int)AreaIDList[i], (int)sManager.MoveTreasureShip[i], (int)StageIDList[i]);
        }
        else
            sManager.MoveTreasureShip.Clear();

        sManager.WaitCreateTreasureShip = false;
    }
    
    private IEnumerator LoadTreasureShipModel()
    {
        // Avatars are looked up by the key map_treasure_ship plus the event stage ID; a hit is
        // reused with ModelCreate left false. A missing stagedatas row, or a model name of none or
        // empty, sets LoadError and ends the coroutine early.
        ava = GoeAvatarManager.Instance.GetAvatar("map_treasure_ship" + ID.ToString(), true);
        if (ava == null)
        {
            GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("stagedatas");
            string ModelName = string.Empty;
            if (tdata.ContainsId(ID))
            {
                ModelName = tdata.GetStringFromId(ID, "event_stage_model_name");
                if (ModelName != "none" && !string.IsNullOrEmpty(ModelName))
                {
                    yield return StartCoroutine(GoeAvatarManager.Instance.CreateAssetBundleAvatar(gameObject,
                                                                                                  "map_treasure_ship" + ID.ToString(),
                                                                                                  ModelName,
                                                                                                  transform.position,
                                                                                                  transform.rotation,
                                                                                                  true));
                }
                else
                {
                    cnt++;
                    LoadError = true;
                    Debug.LogError("Non Area Treasure Ship Model Name!!");
                    yield break;
                }
            }
            else
            {
                cnt++;
                LoadError = true;
                Debug.LogError("Not Area Treasure Ship stagedatas!!");
                yield break;
            }
            ava = GoeAvatarManager.Instance.GetAvatar("map_treasure_ship" + ID.ToString(), true);
            ModelCreate = true;
        }
        // Reused and newly created avatars alike get layer 8 and are parented under the stage icon
        // base.
        ava.SetRendererLayer(8);
        ava.myTransform.parent = sManager.StageIconBase.transform;

    }
    
    /// <summary>
    /// For a new model, Random.Range with an int upper bound excludes that bound, so stage_num + 1
    /// picks stages 1 to stage_num. It rerolls on stage 7 of area 1 while CreateSpecialRaid is set,
    /// on OpenStageID, and on any stage already in TreasureEventID. The loop only ends once such a
    /// free stage is drawn. The chosen stage is saved to user status and reserved in
    /// TreasureEventID.
    /// </summary>
    private void SetPosition()
    {
        if(ModelCreate)
        {
            int stage_num = GoeDataTableManager.Instance.GetIntFromLabel("areadata", AreaID, "stage_num");
            int stageID = 0;
            while(true)
            {
                stageID = UnityEngine.Random.Range(1, stage_num+1);
                if(sManager.CreateSpecialRaid && AreaID == 1){
                    if(stageID == 7){
                        continue;
                    }
                }
                if((GoeDynamicStatusManager.Instance.OpenStageID != AreaID * 100 + stageID) && 
                   !sManager.TreasureEventID.ContainsKey(AreaID * 100 + stageID))
                    break;
                else
                    continue;
            }

            GoeStageIcon starg = sManager.StageIconBaseScript.StageIconTable[(AreaID * 100 + stageID).ToString()] as GoeStageIcon;
            ava.transform.localPosition = CreateTrasureShipPos(AreaID, starg.transform.localPosition);

            GoeUserStatusManager.Instance.SetTreasureShipPosition(ID, AreaID * 100 + stageID);
            sManager.TreasureShipStageID.Add(AreaID * 100 + stageID);
            sManager.TreasureEventID[AreaID * 100 + stageID] = ID;

        }
        else
        {
            // For a reused avatar, the saved stage sets the position, and the event joins the move
            // queue with its area and stage at the same index.
            int StageID = GoeUserStatusManager.Instance.GetTreasureShipPosition(ID);
            GoeStageIcon sic = sManager.StageIconBaseScript.StageIconTable[StageID.ToString()] as GoeStageIcon;
            
            ava.transform.localPosition = CreateTrasureShipPos(AreaID, sic.transform.localPosition);
            
            sManager.MoveTreasureShip.Add(ID);
            AreaIDList.Add(AreaID);
            StageIDList.Add(StageID);
        }
    }
    
    /// <summary>
    /// Adds a disabled TweenPosition if the avatar lacks one, so MoveTreasureShipFunction can
    /// always drive it. The avatar is registered by event ID and appended to its area's list.
    /// </summary>
    private void SetStatus()
    {
        ava.SetScale(100.0f);
        GoeGenericFunction.Instance.RotateObject(ava.transform, 15.0f, 227.0f, 16.0f);
        
        TweenPosition tPos = ava.gameObject.GetComponent<TweenPosition>();
        if (tPos == null){
            tPos = ava.gameObject.AddComponent<TweenPosition>();
            tPos.enabled = false;
        }
        
        sManager.TreasureShipList[ID] = ava;
        sManager.TreasureShipTween[ID] = tPos;

        ArrayList arr = null;
        if(sManager.TreasureShipArea.ContainsKey(AreaID))
            arr = (ArrayList)sManager.TreasureShipArea[AreaID];
        else
            arr = new ArrayList();
        
        arr.Add(ava);
        sManager.TreasureShipArea[AreaID] = arr;
    }
    
    /// <summary>
    /// Clears this controller's loop state and every shared sManager table it fills, so each
    /// CreateTreasureShip call rebuilds them from scratch.
    /// </summary>
    private void InitData()
    {
        cnt = 0;
        AreaIDList.Clear();
        StageIDList.Clear();
        
        sManager.TreasureShipList.Clear();
        sManager.TreasureShipTween.Clear();
        
        sManager.MoveTreasureShip.Clear();
        sManager.MoveShipStageIDList.Clear();
        sManager.TreasureShipStageID.Clear();
        sManager.TreasureShipStageIDList.Clear();
        sManager.TreasureEventID.Clear();
        sManager.TreasureShipArea.Clear();

    }
    
    /// <summary>
    /// Draws a random target stage in the area that is neither reserved nor the current stage, and
    /// reserves it. It then steps stage IDs by one from the current stage toward the target,
    /// collecting a map position for each icon passed, the target included and the start left out.
    /// For example, from 302 to 305 the path holds the positions of 303, 304 and 305, three steps
    /// in all. The target is saved as the ship's position.
    /// </summary>
    private void DecisionTreasureShipMove(int _area, int _eventid ,int _stageid)
    {
        int AimStageId = 0;
        int StageID = GoeUserStatusManager.Instance.GetTreasureShipPosition(_eventid);
        while (true)
        {
            int stage_num = GoeDataTableManager.Instance.GetIntFromLabel("areadata", _area, "stage_num");
            int RandS = UnityEngine.Random.Range(1, stage_num+1);
            if(sManager.CreateSpecialRaid && _area == 1){
                if(RandS == 7){
                    continue;
                }
            }
            int tmpID = _area * 100 + RandS;
            if(!sManager.TreasureEventID.ContainsKey(tmpID) && tmpID != _stageid)
            {
                AimStageId = tmpID;
                sManager.TreasureEventID[AimStageId] = _eventid;
                break;
            }
            else
                continue;
        }
        // This local cnt hides the class field of the same name; it only walks stage IDs from
        // _stageid toward the target.
        int cnt = _stageid;
        ArrayList ids = new ArrayList();
        while (true)
        {
            if(AimStageId < _stageid)
                cnt--;
            else
                cnt++;
            
            int tmpcnt = cnt;
            GoeStageIcon icon = sManager.StageIconBaseScript.StageIconTable[tmpcnt.ToString()] as GoeStageIcon;
            Vector3 vec = icon.transform.localPosition;
            vec = CreateTrasureShipPos(_area, vec);

            ids.Add(vec);
            cnt = tmpcnt;
            if(cnt == AimStageId)
            {
                break;
            }
        }
        if(sManager.MaxMoveTreasureShipCount < ids.Count)
            sManager.MaxMoveTreasureShipCount = ids.Count;
        
        sManager.MoveShipStageIDList[_eventid] = ids;

        GoeUserStatusManager.Instance.SetTreasureShipPosition(_eventid, cnt);
        sManager.TreasureShipStageID.Add(cnt);

    }
    
    /// <summary>
    /// x is the icon x plus the area transform x plus 100, y comes from the icon, and z is always
    /// TreasureShipZPos. Area 1 reads AreaTrans[0].
    /// </summary>
    private Vector3 CreateTrasureShipPos(int _area, Vector3 _pos)
    {
        Vector3 pos = Vector3.zero;
        GameObject AreaTrans = sManager.StageIconBaseScript.AreaTrans[_area-1];
        pos.x = _pos.x + AreaTrans.transform.localPosition.x + 100;
        pos.y = _pos.y;
        pos.z = TreasureShipZPos;
        
        return pos;
    }

    /// <summary>
    /// The coroutine is started by its name string, which is what lets StopCoroutine by name stop
    /// it.
    /// </summary>
    public void stopMoveShip()
    {
        StopCoroutine("MoveTreasureShipFunction");
    }
    
    /// <summary>
    /// IsTreasureShipMove keeps a second MoveTreasureShipFunction from starting while one is
    /// already running.
    /// </summary>
    public void startMoveShip()
    {
        if(sManager.MoveTreasureShip.Count != 0)
        {
            if(!sManager.IsTreasureShipMove)
            {
                sManager.IsTreasureShipMove = true;
                MoveTreasureShipCount = 0;
                StartCoroutine("MoveTreasureShipFunction");
            }
        }
    }
    
    /// <summary>
    /// Each second, every active ship whose path is longer than the step index tweens from where it
    /// is to the position at that step. Inactive ships jump to their path end and leave the queue,
    /// and i-- keeps the next ship from being skipped. The loop ends once the step index reaches
    /// MaxMoveTreasureShipCount. For example, with paths of 3 and 1 steps it runs three ticks, and
    /// the short-path ship only tweens on the first.
    /// </summary>
    private IEnumerator MoveTreasureShipFunction()
    {
        while (true)
        {
            for(int i = 0; i < sManager.MoveTreasureShip.Count; i++)
            {
                int eID = (int)sManager.MoveTreasureShip[i];
                BriterenAvatar ava = (BriterenAvatar)sManager.TreasureShipList[eID];
                ArrayList arr = (ArrayList)sManager.MoveShipStageIDList[eID];
                
                if(ava.gameObject.active)
                {
                    if(arr != null)
                    {
                        if(arr.Count > MoveTreasureShipCount)
                        {
                            Vector3 pos = (Vector3)arr[MoveTreasureShipCount];
                            
                            TweenPosition tPos = (TweenPosition)sManager.TreasureShipTween[eID];
                            tPos.from = ava.transform.localPosition;
                            tPos.to = pos;
                            tPos.duration = 1f;
                            tPos.Reset();
                            tPos.Play(true);
                        }
                    }
                }
                else
                {
                    Vector3 pos = (Vector3)arr[arr.Count-1];
                    ava.transform.localPosition = pos;
                    sManager.MoveTreasureShip.RemoveAt(i);
                    i--;
                }
            }
            yield return new WaitForSeconds(1f);
            
            MoveTreasureShipCount++;
            if(MoveTreasureShipCount >= sManager.MaxMoveTreasureShipCount)
                break;
        }
        sManager.MoveTreasureShip.Clear();
        sManager.IsTreasureShipMove = false;
    }
    
    /// <summary>
    /// While a move is running, disables every queued ship's tween and puts the ship at its path
    /// end, then empties the queue and clears the moving flag.
    /// </summary>
    public void CheckRemainingMoveShip()
    {
        if(!sManager.IsTreasureShipMove)
            return;
        
        if(sManager.MoveTreasureShip.Count != 0)
        {
            for(int i = 0; i < sManager.MoveTreasureShip.Count; i++)
            {
                int eID = (int)sManager.MoveTreasureShip[i];
                BriterenAvatar ava = (BriterenAvatar)sManager.TreasureShipList[eID];
                ArrayList arr = (ArrayList)sManager.MoveShipStageIDList[eID];
                TweenPosition tPos = (TweenPosition)sManager.TreasureShipTween[eID];
                tPos.enabled = false;
                            
                Vector3 pos = (Vector3)arr[arr.Count-1];
                ava.transform.localPosition = pos;
            }
        }
        sManager.MoveTreasureShip.Clear();
        sManager.IsTreasureShipMove = false;
    }

    /// <summary>
    /// Does nothing unless all three tables hold eID. It snaps that one ship to its path end
    /// without changing the move queue or IsTreasureShipMove.
    /// </summary>
    public void StopRemainingMoveShip(int eID)
    {
        if(sManager.TreasureShipList == null || !sManager.TreasureShipList.ContainsKey(eID))
            return;
            
        if(sManager.MoveShipStageIDList == null || !sManager.MoveShipStageIDList.ContainsKey(eID))
            return;
            
        if(sManager.TreasureShipTween == null || !sManager.TreasureShipTween.ContainsKey(eID))
            return;
            
        BriterenAvatar ava = (BriterenAvatar)sManager.TreasureShipList[eID];
        ArrayList arr = (ArrayList)sManager.MoveShipStageIDList[eID];
        TweenPosition tPos = (TweenPosition)sManager.TreasureShipTween[eID];
        tPos.enabled = false;
                    
        Vector3 pos = (Vector3)arr[arr.Count-1];
        ava.transform.localPosition = pos;
    }
}
