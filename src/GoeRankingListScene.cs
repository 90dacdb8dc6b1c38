/*
 * Runs the ranking list screen for score and event rankings, each with an all-users tab and a
 * friend tab. UpdateRankingListScene sets the tab visuals and the event title and date label, then
 * a fade-in coroutine gets the data. When the throttle interval has passed it sends a network
 * request whose callback is initRanking; otherwise it calls initRanking directly on data cached in
 * GoeDynamicStatusManager. initRanking corrects ranks and title ids and hands the list to the list
 * controller, which calls back here to build the two top avatar models and wait for them to load.
 * The fade-out path stops the list, destroys the avatars and returns to the top scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using P31RestKit;

public class GoeRankingListScene : MonoBehaviour
{
	public enum TAB_TYPE
	{
		ALL		=	0,
		FRIEND
	};

	/// <summary>
	/// Minimum seconds between fetches for each scene and tab; CheckGetRankingDataInterval compares
	/// Time.time against the last request times kept in GoeDynamicStatusManager.
	/// </summary>
	public static float RequestRankingOverInterval = (20.0f*60.0f);	//20分毎に取得
	public static float RequestRankingFriendInterval = 10.0f;	//10秒毎に取得
	public static float RequestLimitRankingOverInterval = (5.0f*60.0f);	//5分毎に取得
	public static float RequestLimitRankingFriendInterval = (5.0f*60.0f);	//5分毎に取得

	public GoeRankingScene2		RankingScene2;
	public UILabel				backBtnLimitLabel;
	public UIImageButton[] 		TabButton;
	public TweenScale[] 		TabTween;
	public GameObject			ObjectRoot;
	public GameObject[]			TabButtonRoot;
	public BoxCollider[]		TabButtonCollider;
	public TAB_TYPE				ScoreTabType		=	TAB_TYPE.ALL;
	public TAB_TYPE				EventTabType		=	TAB_TYPE.ALL;
	/// <summary>
	/// Set true before a fetch starts and cleared in initRanking; FadeInRankingListScene waits on
	/// it.
	/// </summary>
	private bool				PostWait;
	private GoeTableData		LimitRankingData;
	private GoeTableData		LimitRankingPercnetData;

	/// <summary>
	/// One model for each top slot; indices 0 and 1 match the two top entries.
	/// </summary>
	public BriterenAvatar[]		Princess;
	public BriterenAvatar[]		Player;
	private string				activeBtnSpriteName		= "bt_if_tab_b";
	private string				inactiveBtnSpriteName	= "bt_if_tab_a";
	// ランキングで使われるプレイヤーモデル・プリンセスモデルの名前
	private string			PlayerAvatarName		= "RankigPlayerAvatar";
	/// <summary>
	/// The slot number is appended to these names, and DestoryAvata destroys the models by the same
	/// names.
	/// </summary>
	private string			PrincessAvatarName		= "RankigPrincessAvatar";
	private Vector3			PlayerRotation			= new Vector3 (0, 140, 0);
	private Vector3			PlayerPosition			= new Vector3 (50, -140, -180);
	private Vector3			PrincessRotation		= new Vector3 (0, 145, 0);
	private Vector3			PrincessPosition		= new Vector3 (-50, -215, -50);
	/// <summary>
	/// Row of the current event in mst_limit_ranking_datas, or -1 when it is not found.
	/// </summary>
	private int				RankingDataIndex		= -1;
	
	private void Awake ()
	{
		// Sizes both arrays to the two top slots, replacing any arrays assigned in the inspector.
		Princess = new BriterenAvatar[2];
		Player = new BriterenAvatar[2];
	}

	public void InitRankingListScene ()
	{
		ObjectRoot.SetActive (false);
		backBtnLimitLabel.enabled = false;
	}

	/// <summary>
	/// In ranking-history mode every tab root is hidden; otherwise the selected tab is drawn active
	/// and the others inactive.
	/// </summary>
	private void UpdateTabState()
	{
		for (int i = 0; i < TabButton.Length; ++i ) {
			if( RankingScene2.FromToRankingHistory ) {
				TabButtonRoot[i].SetActive(false);
			}else {
				TabButtonRoot[i].SetActive(true);
				if (i == (int)GetTabType() ) {
					SetTabBtnEnable(TabButton[i], true, TabTween[i], true, TabButtonCollider[i]);
				} else {
					SetTabBtnEnable(TabButton[i], false, TabTween[i], true, TabButtonCollider[i]);
				}
			}
		}
	}

	private void SetTabBtnEnable (UIImageButton tabBtnTarget, bool activeFlag, TweenScale animTarget, bool withAnim, BoxCollider bcol)
	{
		// Does nothing if the button, tween or collider is missing.
		if (tabBtnTarget == null) {
			return;
		}
		if (animTarget == null) {
			return;
		}
		if (bcol == null) {
			return;
		}
		string spriteName;
		if (activeFlag == true) {
			spriteName = activeBtnSpriteName;
		} else {
			spriteName = inactiveBtnSpriteName;
		}
		tabBtnTarget.normalSprite = spriteName;
		tabBtnTarget.hoverSprite = spriteName;
		tabBtnTarget.pressedSprite = spriteName;
		tabBtnTarget.target.spriteName = spriteName;

		// The active tab's collider is turned off so it cannot be pressed again, while inactive
		// tabs stay pressable.
		if (activeFlag == false) {
			bcol.enabled = true;
			
		}else {
			bcol.enabled = false;
		}
		if (withAnim == false) {
			return;
		}
		animTarget.Play (activeFlag);
	}

	public void UpdateRankingListScene (bool isFade)
	{
		UpdateTabState ();
		
		if (RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING) {
			// The event row must be looked up first, because UpdateLimitTimeLabel reads
			// RankingDataIndex.
			SetLimitRankingData (GoeDynamicStatusManager.Instance.LimitRankingDataID);
		}
		UpdateLimitTimeLabel ();

		StartCoroutine (FadeInRankingListScene (isFade));
	}

    private void StartPostGetRankingData ()
	{
		if (CheckGetRankingDataInterval ()) {
			// The request type is the tab value plus one, so ALL sends 1 and FRIEND sends 2.
			int type = 0;
			if (RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) {
				type = (int)ScoreTabType;
			} else {
				type = (int)EventTabType;
			}
			PostGetRankingData (type + 1, RankingScene2.SceneType);
		} else {
			// Within the interval no request is made, and the cached list is shown at once through
			// the same callback.
			initRanking (GalreBex.ErrorCode.s_OK);
		}
	}

	// 取得のインターバルをチェック 戻り値でリストを更新するかを判定
	private bool CheckGetRankingDataInterval ()
	{
		// Returning true also stores the current time, so the next interval starts at this check.
		// For example, on the score all tab with the last request at 50 and Time.time at 1300,
		// 1250 >= 1200 gives a fetch.
		bool ret = false;
		if (( RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING ) && GetTabType () == 0) {
			if (Time.time - GoeDynamicStatusManager.Instance.requestRankingOverAllTime >= RequestRankingOverInterval) {
				GoeDynamicStatusManager.Instance.requestRankingOverAllTime = Time.time;
				ret = true;
			}
		} else if (( RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING ) && GetTabType () == TAB_TYPE.FRIEND) {
			if (Time.time - GoeDynamicStatusManager.Instance.requestRankingFriendTime >= RequestRankingFriendInterval) {
				GoeDynamicStatusManager.Instance.requestRankingFriendTime = Time.time;
				ret = true;
			}
		} else if (( RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING ) && GetTabType () == 0 ) {
			// In history mode the event all-users list is fetched only when nothing is cached for
			// the event id, with no time limit.
			if (RankingScene2.FromToRankingHistory) {
				if (GoeDynamicStatusManager.Instance.LimitRankingDataAll.ContainsKey( GoeDynamicStatusManager.Instance.LimitRankingDataID) == false) {
					ret = true;
				}
			} else {
				if (Time.time - GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime >= RequestLimitRankingOverInterval) {
					GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = Time.time;
					ret = true;
				}
			}
		} else if (( RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING ) && GetTabType () == TAB_TYPE.FRIEND) {
			if (Time.time - GoeDynamicStatusManager.Instance.requestLimitRankingFriendTime >= RequestLimitRankingFriendInterval) {
				GoeDynamicStatusManager.Instance.requestLimitRankingFriendTime = Time.time;
				ret = true;
			}
		}
		return ret;
	}

	private void PostGetRankingData (int type, GoeRankingScene2.SCENE_TYPE scene)
	{
		// Both request kinds report back through initRanking.
		CallBack.NetWorkCallBack _callBack = new CallBack.NetWorkCallBack (initRanking);
		if (scene == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) {
			GalreBexVariable.Instance.GetRankingListData (type, GoeDynamicStatusManager.Instance.updatePeriod, _callBack);
		} else {
			GalreBexVariable.Instance.GetLimitRankingListData (type, GoeDynamicStatusManager.Instance.LimitRankingDataID, 0, _callBack);
		}
	}

	private void initRanking (GalreBex.ErrorCode eCode)
	{
		// UpdateRankingListData edits the entry Hashtables in place, so the list fetched again for
		// the controller carries the corrected ranks and title ids when it holds the same entries.
		ArrayList lDataArray = GetRankingListData ();
		lDataArray = UpdateRankingListData (lDataArray);

		RankingScene2.RankingListController.StartCreateRankingList (GetRankingListData ());
		
		// Cleared last, which releases the fade-in coroutine.
		PostWait = false;
	}

    /// <summary>
    /// Returns the cached list for the current scene and tab, or a new empty ArrayList when nothing
    /// is cached for it.
    /// </summary>
    public ArrayList GetRankingListData()
    {
        if ((RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) && GetTabType() == 0)
        {
            if (GoeDynamicStatusManager.Instance.rankingOverAllData != null &&
                GoeDynamicStatusManager.Instance.rankingOverAllData.IsValid(false))
            {
                // The overall score data also updates updatePeriod, which PostGetRankingData sends
                // with the next score request.
                GoeDynamicStatusManager.Instance.updatePeriod = GoeDynamicStatusManager.Instance.rankingOverAllData.update_period;
            }
            if (GoeDynamicStatusManager.Instance.rankingOverAllData == null)
            {
                return (new ArrayList());
            }
            // UpdateSelfData runs on every read of the overall list, before the list is returned.
            GoeDynamicStatusManager.Instance.rankingOverAllData.UpdateSelfData();
            return (GoeDynamicStatusManager.Instance.rankingOverAllData.ranking_data);
        }
        if ((RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) && GetTabType() == TAB_TYPE.FRIEND)
        {
            if (GoeDynamicStatusManager.Instance.rankingOverAllFriendData == null)
            {
                return (new ArrayList());
            }
            return (GoeDynamicStatusManager.Instance.rankingOverAllFriendData.ranking_data);
        }
        if ((RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING) && GetTabType() == 0)
        {
            LimitRankingListData temp = null;
            // Event lists are cached per event id, so changing LimitRankingDataID selects a
            // different cached list.
            if (GoeDynamicStatusManager.Instance.LimitRankingDataAll.ContainsKey(GoeDynamicStatusManager.Instance.LimitRankingDataID))
            {
                temp = GoeDynamicStatusManager.Instance.LimitRankingDataAll[GoeDynamicStatusManager.Instance.LimitRankingDataID];
            }

            if (temp == null)
            {
                return (new ArrayList());
            }
            return (temp.ranking_data);
        }
        if ((RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING) && GetTabType() == TAB_TYPE.FRIEND)
        {
            LimitRankingListData temp = null;
            if (GoeDynamicStatusManager.Instance.LimitRankingDataFriend.ContainsKey( GoeDynamicStatusManager.Instance.LimitRankingDataID))
            {
                temp = GoeDynamicStatusManager.Instance.LimitRankingDataFriend[ GoeDynamicStatusManager.Instance.LimitRankingDataID];
            }
            if (temp == null)
            {
                return (new ArrayList());
            }
            return (temp.ranking_data);
        }
        return new ArrayList();
    }
	
	/// <summary>
	/// Walks the entries in list order and recomputes ranks so that equal values share a rank and
	/// the next different value skips the tied places. For example, values 900, 800, 800, 700 with
	/// server ranks below 100 become ranks 1, 2, 2, 4, because the tie raises dummyNumNextRank to
	/// 2.
	/// </summary>
	private ArrayList UpdateRankingListData (ArrayList dataList)
	{
		if (dataList == null) {
			return dataList;
		}
		int rank = 0;
		long oldValue = 0;
		int dummyNumNextRank = 1;
		for (int i = 0; i < dataList.Count; i++) {
			Hashtable ht = (Hashtable)dataList [i];
			int _rank = (int)ht ["rank"];

			long valueLong = 0L;
			if (ht ["value"].GetType () == typeof(int)) {
				valueLong = (int)ht ["value"];
			} else {
				valueLong = (long)ht ["value"];
			}
			
			if( oldValue == valueLong ) {
				_rank = rank;
				dummyNumNextRank++;
			} else {
				// Outside event friend lists, a server rank of 100 or more is kept when the value
				// differs from the previous entry's value.
				if( _rank < 100 || ((RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING) && (GetTabType () == GoeRankingListScene.TAB_TYPE.FRIEND)) ) {
					// 全ユーザの100位以下のみランキング順位が正しく返ってこないことがあるので補正
					// イベントランキングフレンドの場合は全てランキング順位が正しく返って来ない様なので特別対応
					_rank = rank + dummyNumNextRank;
					dummyNumNextRank = 1;
				}
			}
			
			int titleNameId = (int)ht["title_name_id"];
			// Title ids under 1000 are moved up by 10000, so 5 becomes 10005.
			if (titleNameId < 1000) {
				titleNameId += 10000;
			}
			ht ["rank"] = _rank;
			ht ["title_name_id"] = titleNameId;
			dataList [i] = ht;
			// rank and oldValue carry the previous entry into the next comparison.
			rank = _rank;
			oldValue = valueLong;
			
		}
		return dataList;
	}

	private IEnumerator FadeInRankingListScene (bool isFade)
	{
		ObjectRoot.SetActive (true);
		RankingScene2.RankingListController.DisabledListObjectActhive ();
		
		// Set before the fetch because the cached path calls initRanking synchronously and clears
		// it; setting it afterwards would leave the loop below waiting forever.
		PostWait = true;
		StartPostGetRankingData ();
		
		while (PostWait) {
			yield return null;
		}
		
		if (isFade) {
			GoeFadeSingleton.Instance.FadeIn (GoeDynamicStatusManager.Instance.FadeTime);
			yield return new WaitForSeconds (GoeDynamicStatusManager.Instance.FadeTime);
		}
		
		// These flags are released only after the data is shown and any fade has finished.
		RankingScene2.WaitAllTap = false;
		RankingScene2.FinInit = true;
	}

	public void BackRankingTopScene ()
	{
		StartCoroutine (FadeOutRankingListScene());
	}

	private IEnumerator FadeOutRankingListScene ()
	{	
		// Taps are blocked from the start of the fade-out, and teardown waits until the screen is
		// fully black.
		RankingScene2.WaitAllTap = true;
		
		yield return StartCoroutine (GoeFadeSingleton.Instance.WaitBlackOut (GoeDynamicStatusManager.Instance.FadeTime));
		
		RankingScene2.RankingListController.StopCreateRankigItem ();
		DestoryAvata ();
		ObjectRoot.SetActive (false);
		
		RankingScene2.BackRankingTopScene ();
	}

	private void SetLimitRankingData (int pid)
	{
		// Reset first, so a missing table or id leaves the index at -1 and UpdateLimitTimeLabel
		// shows no dates.
		RankingDataIndex = -1;
		LimitRankingData = GoeDataTableManager.Instance.GetTableData ("mst_limit_ranking_datas");

		if (LimitRankingData == null) {
			return;
		}
		for (int i = 0; i < LimitRankingData.GetDataCount (); i++) {
			int tableId = LimitRankingData.GetIntFromIndex (i, "id");
			if (pid == tableId) {
				RankingDataIndex = i;
				break;
			}
		}
	}

	private void UpdateLimitTimeLabel ()
	{
		if (RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) {
			RankingScene2.BackButton.SetTitleLabel (2003000);
			backBtnLimitLabel.enabled = false;
		} else {
			// The title and date range are set only when an event id is set and its table row was
			// found; otherwise the label is left as it is.
			if (GoeDynamicStatusManager.Instance.LimitRankingDataID > 0 && LimitRankingData != null && RankingDataIndex >= 0) {
				string title = LimitRankingData.GetStringFromIndex (RankingDataIndex, "name");
				GoeGenericFunction.Instance.UpdateLabelAndSpriteBase (title, RankingScene2.BackButton.TitleLabel, RankingScene2.BackButton.TitleBase.transform, 100, 17);
	
				string firstTime = LimitRankingData.GetStringFromIndex (RankingDataIndex, "start_date");
				string limitTime = LimitRankingData.GetStringFromIndex (RankingDataIndex, "end_date");
				// DateTime.Parse throws FormatException if a table date cannot be parsed.
				DateTime first = DateTime.Parse (firstTime);
				DateTime limit = DateTime.Parse (limitTime);

				backBtnLimitLabel.text = first.ToString ("yyyy年MM月dd日") + " ～ " + limit.ToString ("yyyy年MM月dd日");
				backBtnLimitLabel.enabled = true;
			}
		}
	}

	public void UpdatePlayerAvatar(int index, int jobID,int weaponID, int skillLv, Transform trans)
	{
		// For example, index 0 gives the name RankigPlayerAvatar1, which DestoryAvata later uses
		// to find the model again.
		Player[index] =  GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(PlayerAvatarName + (index+1).ToString(), jobID,  weaponID, skillLv, true);
		Player[index].transform.parent = trans;

		if (jobID == 618) {
			Player[index].SetScale (60.0f, 60.0f, 0.7f);
		} else {
			Player[index].SetScale (100.0f, 100.0f, 0.7f);
		}

		// カテゴリの回転を取得する
		float rotate;
		// The y rotation comes from the weapon category table, with PlayerRotation.y passed in,
		// while x and z come from PlayerRotation.
		rotate				=	GoeAvatarManager.Instance.GetInitialRotationFromWeaponCategoryTable( Player[index].GetBattleController(), PlayerRotation.y );
		Player[index].myTransform.localEulerAngles = new Vector3( PlayerRotation.x, rotate, PlayerRotation.z );
		if (jobID == 618) {
			Player[index].myTransform.localPosition = new Vector3(50, -70, -250);
		} else {
			// Other jobs use the shared position plus the avatar's own status view offset.
			Vector3 StatusViewOffset = Player[index].GetStatusViewOffset();
			Player[index].myTransform.localPosition = PlayerPosition + StatusViewOffset;
		}

		Player[index].gameObject.SetActive (true);
		Player[index].SetRendererLayer(8);
	}
	
	public void UpdatePrincessrModel(int index,int dress, int pacce1, int pacce2, Transform trans)
	{
		Princess[index] =  GoeAvatarManager.Instance.CreatePrincessEmptyAvatar((PrincessAvatarName + (index + 1).ToString()), dress,  pacce1, pacce2, true);
		Princess[index].transform.parent = trans;
		Princess[index].SetScale (100.0f, 100.0f, 0.7f);
		Princess[index].myTransform.localEulerAngles = PrincessRotation;
		Princess[index].myTransform.localPosition = PrincessPosition;
		Princess[index].gameObject.SetActive (true);
		Princess[index].SetRendererLayer(8);
	}

	public void DestoryAvata ()
	{
		// Stops the load wait first so it does not poll models that are being destroyed, then
		// destroys only the slots that hold a model and clears them.
		RankingScene2.WaitLoadModel = false;
		StopCoroutine ("WaitLoadModel");
		for (int i = 0; i < 2; i++) {
			if (Player[i] != null) {
				GoeAvatarManager.Instance.DestroyAvatar (PlayerAvatarName + (i + 1).ToString());
				Player [i] = null;
			}

			if (Princess[i] != null) {
				GoeAvatarManager.Instance.DestroyAvatar (PrincessAvatarName + (i + 1).ToString());
				Princess [i] = null;
			}
		}
	}
	
	public void StartWaitLoadModel()
	{
		// CreateModel calls this once for each top slot; stopping the previous waiter leaves a
		// single one running, and it waits for all the models.
		StopCoroutine("WaitLoadModel");
		RankingScene2.WaitLoadModel = true;
		StartCoroutine("WaitLoadModel");
	}

	private IEnumerator WaitLoadModel()
	{
		// Polled once per fixed update until every existing model reports that it has loaded.
		while (CheckModelLoading() == false) {
			yield return new WaitForFixedUpdate();
		}
		RankingScene2.WaitLoadModel = false;
	}

	public bool CheckModelLoading()
	{
		// Empty slots count as loaded, so with no models this returns true.
		for (int i = 0; i < 2; i++) {
			if (Player [i] != null) {
				if (Player [i].CheckLoading () == false) {
					return false;		
				}
			}

			if (Princess [i] != null) {
				if (Princess [i].CheckLoading () == false) {
					return false;
				}
			}
		}

		return true;
	}

	public TAB_TYPE GetTabType()
	{
		// Score and event rankings keep separate tab selections, and this returns the one for the
		// current scene type.
		TAB_TYPE type = TAB_TYPE.ALL;
		if (RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.SCORE_RANKING) {
			type = ScoreTabType;
		} else {
			type = EventTabType;
		}
		return type;
	}
}
