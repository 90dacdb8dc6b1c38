/*
 * Builds and queues the client's server requests: each public method gathers its parameters into a
 * Hashtable and hands it to the connection machinery inherited from GalreBexVariable. Most request
 * methods append one entry each to five parallel lists (callback, connect type, generated ckey,
 * parameter table, API action name) and then call StartConnect. Because entries are matched by
 * position, all five lists must grow together and in the same order. A few banner-style calls skip
 * the lists and pass everything to StartConnectGetBanner at once. CreateWWWForm serializes a
 * queued table into hand-built JSON and adds a checksum computed over exactly that JSON text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Request builder whose methods fill the queue lists declared on GalreBexVariable; it adds no
/// fields of its own and writes the inherited Createcsum and isGetBanner members.
/// </summary>
public class GalreBexAPI : GalreBexVariable
{
	/// <summary>
	/// Hands the check to the GoeSecurityManager singleton with the same arguments, so the outcome
	/// depends entirely on that manager.
	/// </summary>
	protected bool keyChk(string jsonval, Hashtable ht)
	{
		return GoeSecurityManager.Instance.keyChk(jsonval, ht);
	}

	/// <summary>
	/// Returns the checksum string that CreateWWWForm upper-cases and sends as csum; the work is
	/// done by the GoeSecurityManager singleton.
	/// </summary>
	public string _calcKeriKey(string jsonval)
	{
		return GoeSecurityManager.Instance._calcKeriKey(jsonval);
	}

	/// <summary>
	/// Turns one queued parameter table into the POST form: a JSON object built by string
	/// concatenation, its checksum, and the ckey. The JSON and checksum also come back through the
	/// out parameters and the checksum is stored in Createcsum, so callers can compare later
	/// against what was sent. Values of type int, long, float and string are converted to text; a
	/// value of any other type is sent as an empty string.
	/// </summary>
	protected WWWForm CreateWWWForm(Hashtable ht, string _cKey, out string _json, out string _csum)
	{
		// The object is assembled by hand, so key order follows Hashtable enumeration, which is
		// not a defined order; the checksum is computed after assembly, so it always matches the
		// text actually sent.
		string json = "{";
		foreach (string key in ht.Keys)
		{
			string value = string.Empty;
			// Exact type comparison, not an is-check: a boxed int matches only here, and a boxed
			// short or bool falls through every branch and leaves value empty.
			if (ht[key].GetType() == typeof(int))
			{
				int intValue = (int)ht[key];
				value = intValue.ToString();
			}
			else if (ht[key].GetType() == typeof(long))
			{
				long longValue = (long)ht[key];
				value = longValue.ToString();
			}
			else if (ht[key].GetType() == typeof(float))
			{
				float floatValue = (float)ht[key];
				value = floatValue.ToString();
			}
			else if (ht[key].GetType() == typeof(string))
			{
				value = (string)ht[key];
				// For the lasterr key, every double quote is removed before escaping, so that
				// field never carries quotes to the server.
				if (key == "lasterr")
				{
					bool hasQuote = true;
					// Replace removes all occurrences in one pass, so the loop ends on its second
					// check, when IndexOf returns -1.
					while (hasQuote)
					{
						if (value.IndexOf("\"") != -1)
						{
							value = value.Replace("\"", string.Empty);
						}
						else
						{
							hasQuote = false;
						}
					}
				}
			}
			// These four keys are written without quotes or escaping, so their values must already
			// be valid JSON text (an array or object); anything else would produce a malformed
			// document and a checksum over it.
			if (key == "signed_data" || key == "purchase_data" || key == "npc_formation" || key == "uprep_infos")
			{
				json = json + "\"" + key + "\":" + value + ",";
			}
			else
			{
				// Every other value is sent as a quoted, escaped JSON string, even numbers: a
				// table holding area = 3 and stage = 2 produces entries like "area":"3" and
				// "stage":"2".
				json = json + "\"" + key + "\":\"" + GalreBexAPI.EscapeJsonString(value) + "\",";
			}
		}
		// Drops the trailing comma left by the last entry, so {"a":"1", becomes {"a":"1" before
		// the closing brace is added.
		json = json.Remove(json.Length - 1);
		json += "}";
		// The checksum covers the complete JSON string including braces; any change to the text
		// after this line would make csum and json disagree.
		string csum = this._calcKeriKey(json).ToUpper();
		// The form carries three fields: ckey (the key generated when the request was queued),
		// csum and json.
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("ckey", _cKey);
		wwwform.AddField("csum", csum);
		wwwform.AddField("json", json);
		this.Createcsum = csum;
		// The JSON and checksum are logged only in development builds, where Debug.isDebugBuild is
		// true.
		if (Debug.isDebugBuild)
		{
			GoeLogManager.Instance.Log("json -> " + json);
			GoeLogManager.Instance.Log("csum -> " + csum);
		}
		_json = json;
		_csum = csum;
		return wwwform;
	}

	private static string EscapeJsonString(string value)
	{
		// The builder starts with the input length as capacity; escaped characters can make the
		// output longer, and the builder grows as needed.
		StringBuilder stringBuilder = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			switch (c)
			{
			case '"':
				stringBuilder.Append("\\\"");
				break;
			case '\\':
				stringBuilder.Append("\\\\");
				break;
			case '\n':
				stringBuilder.Append("\\n");
				break;
			case '\r':
				stringBuilder.Append("\\r");
				break;
			case '\t':
				stringBuilder.Append("\\t");
				break;
			default:
				if (c < ' ')
				{
					stringBuilder.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					stringBuilder.Append(c);
				}
				break;
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Queues the slot check request, sending the friend code and login id of each of the three
	/// save slots (indices 0, 1 and 2) plus the values held by AIDManager.
	/// </summary>
	public void SlotCheck(CallBack.NetWorkCallBack _cb)
	{
		// The five list additions that follow must all happen exactly once per request so each
		// list's entry at the same index describes this call.
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SlotCheck);
		Hashtable hashtable = new Hashtable();
		hashtable["fcd1"] = GoeUserStatusManager.Instance.GetFriendCode(0);
		hashtable["fcd2"] = GoeUserStatusManager.Instance.GetFriendCode(1);
		hashtable["fcd3"] = GoeUserStatusManager.Instance.GetFriendCode(2);
		hashtable["loginid1"] = GoeUserStatusManager.Instance.getLoginID(0);
		hashtable["loginid2"] = GoeUserStatusManager.Instance.getLoginID(1);
		hashtable["loginid3"] = GoeUserStatusManager.Instance.getLoginID(2);
		hashtable["aid"] = AIDManager.AID;
		hashtable["enablelimit"] = AIDManager.EnableLimit;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("slotchk");
		// The ckey is added last in this method, but only its position in CkeyList matters, not
		// the order of the statements.
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues registration of a new user for the given slot with a display name, language and time
	/// zone; the response is handled under the NonData connect type.
	/// </summary>
	public void Regist(CallBack.NetWorkCallBack _cb, int _slot, string _name)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["loginid"] = GoeUserStatusManager.Instance.getLoginID(_slot);
		hashtable["user_name"] = _name;
		// Language comes from the option settings here, while most other requests read it from
		// GoeUserStatusManager.getLaungage.
		hashtable["lang_type"] = (int)GoeOptionSettings.Instance.GetOptionLaungage();
		// On Android the device's own offset is sent; every other platform sends the same fixed
		// number in its place.
		if (Application.platform == RuntimePlatform.Android)
		{
			hashtable["time_zone"] = AndroidDeviceInfo.GetTimeZoneSecondsOffset();
		}
		else
		{
			hashtable["time_zone"] = 32400;
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("regist");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a login for the given slot using the stored friend code; LoginForTitle differs only
	/// in taking the friend code from the caller.
	/// </summary>
	public void Login(CallBack.NetWorkCallBack _cb, int _slot)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.Login);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["loginid"] = GoeUserStatusManager.Instance.getLoginID(_slot);
		hashtable["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("login");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Same login request as Login, but friend_cd is the supplied code rather than the one stored
	/// in GoeUserStatusManager.
	/// </summary>
	public void LoginForTitle(CallBack.NetWorkCallBack _cb, int _slot, int _code)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.Login);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["loginid"] = GoeUserStatusManager.Instance.getLoginID(_slot);
		hashtable["friend_cd"] = _code;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("login");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a login with the current login id, inserting at index 0 of all five lists instead of
	/// appending, so it sits at the front of the queue. All five inserts must stay together;
	/// inserting into only some lists would pair this callback with another request's parameters.
	/// </summary>
	public void ReLogin(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Insert(0, _cb);
		this.ConnectTypelList.Insert(0, GalreBex.ConnectType.NonData);
		this.CkeyList.Insert(0, GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["loginid"] = GoeUserStatusManager.Instance.getLoginID();
		this.HashtableList.Insert(0, hashtable);
		this.APIActionList.Insert(0, "login");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the start-of-game data request, reporting language, platform and several tap counters
	/// collected on the client.
	/// </summary>
	public void GetStartGameData(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetStartGameData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["country_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["platform_type"] = (int)GoeUserStatusManager.Instance.getTerminalType();
		hashtable["more_count"] = GoeUserStatusManager.Instance.GetTapMoreNum();
		hashtable["sns_invit_count"] = GoeUserStatusManager.Instance.GetSNSInviteNum();
		// The four banner counters use index 1 for the port variants and index 0 for the land
		// variants; each count is turned into a string by CreateBannerKPIString before sending.
		hashtable["port_battle_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapBattleBannerNum(1));
		hashtable["land_battle_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapBattleBannerNum(0));
		hashtable["port_title_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapTitleBannerNum(1));
		hashtable["land_title_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapTitleBannerNum(0));
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getstartgamedata");
		// These two lines write to the log unconditionally, unlike the debug-build check in
		// CreateWWWForm.
		GoeLogManager.Instance.Log("country_type->" + GoeUserStatusManager.Instance.getLaungage());
		GoeLogManager.Instance.Log("platform_type->" + GoeUserStatusManager.Instance.getTerminalType());
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Sends the same action and parameters as GetStartGameData; only the connect type differs, so
	/// the response is routed to a different handler.
	/// </summary>
	public void ReGetStartGameData(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ReGetStartGameData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["country_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["platform_type"] = (int)GoeUserStatusManager.Instance.getTerminalType();
		hashtable["more_count"] = GoeUserStatusManager.Instance.GetTapMoreNum();
		hashtable["sns_invit_count"] = GoeUserStatusManager.Instance.GetSNSInviteNum();
		hashtable["port_battle_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapBattleBannerNum(1));
		hashtable["land_battle_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapBattleBannerNum(0));
		hashtable["port_title_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapTitleBannerNum(1));
		hashtable["land_title_banner"] = GoeGenericFunction.Instance.CreateBannerKPIString(GoeUserStatusManager.Instance.GetTapTitleBannerNum(0));
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getstartgamedata");
		GoeLogManager.Instance.Log("country_type->" + GoeUserStatusManager.Instance.getLaungage());
		GoeLogManager.Instance.Log("platform_type->" + GoeUserStatusManager.Instance.getTerminalType());
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the stage info request with an empty parameter table, which still takes its slot in
	/// HashtableList to keep the lists aligned.
	/// </summary>
	public void GetStageInfo(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetStageInfo);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getstageinfo");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a stage detail request identified by area, stage and stage type; all three go as
	/// quoted strings through CreateWWWForm.
	/// </summary>
	public void GetStageDetail(int _area, int _stage, int _type, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetStageDetail);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["area"] = _area;
		hashtable["stage"] = _stage;
		hashtable["stage_type"] = _type;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getstagedetail");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the player's own Twitter identity together with the ids of other Twitter users as one
	/// comma-separated string.
	/// </summary>
	public void PostMutualFollower(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.PostMutualFollower);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["twitter_id"] = GoeUserStatusManager.Instance.GetMyTwitterID();
		hashtable["twitter_name"] = GoeUserStatusManager.Instance.GetMyTwitterName();
		hashtable["twitter_screen_name"] = GoeUserStatusManager.Instance.GetMyTwitterScreenName();
		string ids = string.Empty;
		ArrayList otherTwitterID = GoeUserStatusManager.Instance.GetOtherTwitterID();
		// Joins the ids with commas and no trailing comma: three ids a, b, c give "a,b,c"; an
		// empty list gives an empty string. Each element is cast to string, so the ArrayList must
		// hold strings.
		for (int i = 0; i < otherTwitterID.Count; i++)
		{
			ids += (string)otherTwitterID[i];
			if (i < otherTwitterID.Count - 1)
			{
				ids += ",";
			}
		}
		hashtable["friend_mutualfollower_ids"] = ids;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("postmutualfollower");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the player's Facebook identity and the Facebook friend ids joined into one
	/// comma-separated string, in the same way as PostMutualFollower.
	/// </summary>
	public void PostFaceBookFriend(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.PostFaceBookFriend);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["facebook_id"] = GoeUserStatusManager.Instance.GetMyFaceBookID();
		hashtable["facebook_name"] = GoeUserStatusManager.Instance.GetMyFaceBookName();
		string ids = string.Empty;
		ArrayList faceBookFriendID = GoeUserStatusManager.Instance.GetFaceBookFriendID();
		// Same joining rule: ids x and y give "x,y", and no ids give an empty string.
		for (int i = 0; i < faceBookFriendID.Count; i++)
		{
			ids += (string)faceBookFriendID[i];
			if (i < faceBookFriendID.Count - 1)
			{
				ids += ",";
			}
		}
		hashtable["friend_facebook_ids"] = ids;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("postfacebookfriend");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a fetch for mutual followers, sending only the joined list of other Twitter ids and
	/// none of the player's own Twitter fields.
	/// </summary>
	public void GetMutualFollower(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetMutualFollower);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		string ids = string.Empty;
		ArrayList otherTwitterID = GoeUserStatusManager.Instance.GetOtherTwitterID();
		for (int i = 0; i < otherTwitterID.Count; i++)
		{
			ids += (string)otherTwitterID[i];
			if (i < otherTwitterID.Count - 1)
			{
				ids += ",";
			}
		}
		hashtable["friend_mutualfollower_ids"] = ids;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getmutualfollower");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a fetch for Facebook friends, sending only the comma-joined friend ids.
	/// </summary>
	public void GetFaceBookFriend(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetFaceBookFriend);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		string ids = string.Empty;
		ArrayList faceBookFriendID = GoeUserStatusManager.Instance.GetFaceBookFriendID();
		for (int i = 0; i < faceBookFriendID.Count; i++)
		{
			ids += (string)faceBookFriendID[i];
			if (i < faceBookFriendID.Count - 1)
			{
				ids += ",";
			}
		}
		hashtable["friend_facebook_ids"] = ids;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getfacebookfriend");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a lookup of a user by friend code.
	/// </summary>
	public void SearchFriendcd(int _cd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SearchFriendcd);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = _cd;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("searchfriendcd");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a friend request to the given code; mode carries the caller's type value unchanged.
	/// </summary>
	public void RequestFriendcd(int _cd, int _type, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.FriendRequest);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = _cd;
		hashtable["mode"] = _type;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("friendrequest");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the helper list request with no parameters.
	/// </summary>
	public void GetHelperList(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetHelperList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getHelperList");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the start of a battle with the stage and the chosen friend's loadout. Stage ratios
	/// and every friend attribute are converted to strings and passed through RatioEncript, while
	/// battle type, stage id, rank, friend code and weekday go as plain values.
	/// </summary>
	public void BattlePlanning(int _battletype, int _stageid, int _stagelv, int _friendcd, int _frienddressid, int _frienddresslv, int _friendlv, int _friendAccId1, int _friendAccLv1, int _friendAccId2, int _friendAccLv2, int _friendJobId, int _friendSkillLevel, int _friendSupporter, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BattlePlanning);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["battle_type"] = _battletype;
		hashtable["stage_id"] = _stageid;
		hashtable["stage_rank"] = _stagelv;
		hashtable["friend_cd"] = _friendcd;
		// Weekday and both ratios are read from GoeDynamicStatusManager at queue time, so they
		// must be set there before this call.
		hashtable["weekday"] = GoeDynamicStatusManager.Instance.SelectStageWeek;
		hashtable["ratio_ent"] = GoeGenericFunction.Instance.RatioEncript(GoeDynamicStatusManager.Instance.SelectStageRatioEnt.ToString());
		hashtable["ratio_coin"] = GoeGenericFunction.Instance.RatioEncript(GoeDynamicStatusManager.Instance.SelectStageRatioCoin.ToString());
		hashtable["hdi"] = GoeGenericFunction.Instance.RatioEncript(_frienddressid.ToString());
		hashtable["hdl"] = GoeGenericFunction.Instance.RatioEncript(_frienddresslv.ToString());
		hashtable["hcl"] = GoeGenericFunction.Instance.RatioEncript(_friendlv.ToString());
		hashtable["hji"] = GoeGenericFunction.Instance.RatioEncript(_friendJobId.ToString());
		hashtable["hpai1"] = GoeGenericFunction.Instance.RatioEncript(_friendAccId1.ToString());
		hashtable["hpal1"] = GoeGenericFunction.Instance.RatioEncript(_friendAccLv1.ToString());
		hashtable["hpai2"] = GoeGenericFunction.Instance.RatioEncript(_friendAccId2.ToString());
		hashtable["hpal2"] = GoeGenericFunction.Instance.RatioEncript(_friendAccLv2.ToString());
		hashtable["hjsl"] = GoeGenericFunction.Instance.RatioEncript(_friendSkillLevel.ToString());
		hashtable["hsi"] = GoeGenericFunction.Instance.RatioEncript(_friendSupporter.ToString());
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("battleplanning");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues recovery of an interrupted battle identified by its token; otr_token is attached only
	/// when the selected battle type is ChaseTreasureShip.
	/// </summary>
	public void BattleRecovery(int _token, int _otr_token, int _stageid, int _stagelv, int _friendcd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BattleRecovery);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["token"] = _token;
		hashtable["stage_id"] = _stageid;
		hashtable["stage_rank"] = _stagelv;
		hashtable["friend_cd"] = _friendcd;
		// If GoeDynamicStatusManager has no instance, neither battle_type nor otr_token is sent.
		if (GoeDynamicStatusManager.Instance != null)
		{
			hashtable["battle_type"] = (int)GoeDynamicStatusManager.Instance.SelectBattleType;
			if (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.ChaseTreasureShip)
			{
				hashtable["otr_token"] = _otr_token;
			}
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("battle_recovery");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the end-of-battle report. Most counters go through RatioEncript; several optional
	/// groups (thief drops, gambler slot summary, score breakdown, chase data, princess skill data)
	/// are added only when their conditions hold, so the key set varies from call to call.
	/// </summary>
	public void BattleResult(int _token, int _otr_token, long _totalDamage, long _totalStageCoinA, long _totalStageCoinB, int[] _missions, int[] _getDrops, int _retry, int _keri, int _continue, int _continueticket, bool _exWave, int[] _gets, int[] _dis, int _totalStageTiara, int _clearWave, int _useticket, int _useNavigatingTicket, int _t_bet, List<List<int>> _thiefGets, int[] slotSummary, int numOfGamblerAtk, int[] ep, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BattleResult);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["token"] = _token;
		hashtable["total_damage"] = _totalDamage;
		hashtable["small_coin"] = GoeGenericFunction.Instance.RatioEncript(_totalStageCoinA.ToString());
		hashtable["big_coin"] = GoeGenericFunction.Instance.RatioEncript(_totalStageCoinB.ToString());
		string missions = string.Empty;
		// Reduces each mission value to a flag: anything above 0 becomes 1, everything else 0, so
		// [3, 0, -1] becomes "1,0,0". _missions must not be null.
		for (int i = 0; i < _missions.Length; i++)
		{
			if (i > 0)
			{
				missions += ",";
			}
			missions += ((_missions[i] <= 0) ? 0 : 1);
		}
		hashtable["missions"] = missions;
		hashtable["retry"] = GoeGenericFunction.Instance.RatioEncript(_retry.ToString());
		hashtable["keri"] = GoeGenericFunction.Instance.RatioEncript(_keri.ToString());
		// The bool is sent as 1 or 0.
		hashtable["ex"] = ((!_exWave) ? 0 : 1);
		string gets = string.Empty;
		// Item ids are joined with commas, so [7, 9] becomes "7,9"; a null array is sent as "0"
		// instead of an empty string.
		if (_gets != null)
		{
			for (int j = 0; j < _gets.Length; j++)
			{
				if (j > 0)
				{
					gets += ",";
				}
				gets += _gets[j].ToString();
			}
		}
		else
		{
			gets = "0";
		}
		hashtable["gets"] = GoeGenericFunction.Instance.RatioEncript(gets.ToString());
		string dis = string.Empty;
		// Same rule as gets: joined with commas, with null sent as "0".
		if (_dis != null)
		{
			for (int k = 0; k < _dis.Length; k++)
			{
				if (k > 0)
				{
					dis += ",";
				}
				dis += _dis[k].ToString();
			}
		}
		else
		{
			dis = "0";
		}
		hashtable["dis"] = GoeGenericFunction.Instance.RatioEncript(dis.ToString());
		// Builds a nested bracket list, one inner list per entry: [[1,2],[3]] is built as
		// "[[1,2]," then "[[1,2],[3]," and, after the last comma is trimmed and the bracket
		// closed, "[[1,2],[3]]". The result goes through RatioEncript, and ths is omitted entirely
		// when the list is null.
		if (_thiefGets != null)
		{
			string thiefGets = "[";
			for (int l = 0; l < _thiefGets.Count; l++)
			{
				List<int> thiefGet = _thiefGets[l];
				thiefGets += "[";
				for (int m = 0; m < thiefGet.Count; m++)
				{
					int itemId = thiefGet[m];
					thiefGets += itemId.ToString();
					thiefGets += ",";
				}
				// Trims the comma after the last id of the inner list before closing it.
				thiefGets = thiefGets.Remove(thiefGets.Length - 1, 1);
				thiefGets += "],";
			}
			// Trims the comma after the last inner list before the outer bracket closes.
			thiefGets = thiefGets.Remove(thiefGets.Length - 1, 1);
			thiefGets += "]";
			hashtable["ths"] = GoeGenericFunction.Instance.RatioEncript(thiefGets.ToString());
		}
		// The gambler slot summary and its attack count are sent only when at least one gambler
		// attack happened; with zero attacks both ssum and noga are left out.
		if (0 < numOfGamblerAtk)
		{
			// Each count is converted to text and then joined with commas, so [2, 0, 1] becomes
			// "2,0,1".
			string[] summaries = new string[slotSummary.Length];
			int index = 0;
			foreach (int summary in slotSummary)
			{
				summaries[index] = summary.ToString();
				index++;
			}
			string slotSummaryText = string.Empty;
			for (int n = 0; n < summaries.Length; n++)
			{
				slotSummaryText += summaries[n];
				if (n < summaries.Length - 1)
				{
					slotSummaryText += ",";
				}
			}
			hashtable["ssum"] = GoeGenericFunction.Instance.RatioEncript(slotSummaryText);
			hashtable["noga"] = GoeGenericFunction.Instance.RatioEncript(numOfGamblerAtk.ToString());
		}
		hashtable["con"] = GoeGenericFunction.Instance.RatioEncript(_continue.ToString());
		hashtable["t_con"] = GoeGenericFunction.Instance.RatioEncript(_continueticket.ToString());
		hashtable["tiara"] = GoeGenericFunction.Instance.RatioEncript(_totalStageTiara.ToString());
		hashtable["clear_wave"] = _clearWave;
		hashtable["useticket"] = GoeGenericFunction.Instance.RatioEncript(_useticket.ToString());
		hashtable["t_bet"] = GoeGenericFunction.Instance.RatioEncript(_t_bet.ToString());
		// The five score components are added only when the selected stage level equals the score
		// battle rank, taken from the battle data's ultimateInfo.
		if (GoeDynamicStatusManager.Instance.SelectStageLV == GoeDynamicStatusManager.Instance.ScoreBattleRank)
		{
			UltimateInfo ultimateInfo = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo;
			hashtable["cr"] = GoeGenericFunction.Instance.RatioEncript(ultimateInfo.CharacterRatioPoint.ToString());
			hashtable["kc"] = GoeGenericFunction.Instance.RatioEncript(ultimateInfo.KeriCountPoint.ToString());
			hashtable["cg"] = GoeGenericFunction.Instance.RatioEncript(ultimateInfo.CoinPoint.ToString());
			hashtable["ab"] = GoeGenericFunction.Instance.RatioEncript(ultimateInfo.ActivityPoint.ToString());
			hashtable["sc"] = GoeGenericFunction.Instance.RatioEncript(ultimateInfo.TotalScore.ToString());
		}
		// ep is written as a bracketed list, so [5, 6] becomes "[5,6]"; the key is not one of the
		// raw keys in CreateWWWForm, so it travels as a quoted string.
		string epText = "[";
		for (int e = 0; e < ep.Length; e++)
		{
			epText += ep[e].ToString();
			epText += ",";
		}
		epText = epText.Remove(epText.Length - 1, 1);
		epText += "]";
		hashtable["ep"] = epText;
		// Sends the numeric value of the screen aspect setting from GoeSceneManager.
		hashtable["rt"] = (int)GoeSceneManager.Instance.ScreenAcpect;
		// May add gnoga and gssum; see SetGamblerGirlsSlotData for when they are added.
		this.SetGamblerGirlsSlotData(hashtable);
		if (GoeDynamicStatusManager.Instance != null)
		{
			hashtable["battle_type"] = (int)GoeDynamicStatusManager.Instance.SelectBattleType;
			// Chase data is added only with battle data present and the selected type
			// ChaseTreasureShip; uprep_infos is also skipped when the server string is empty.
			if (GoeDynamicStatusManager.Instance.BattleData != null && GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.ChaseTreasureShip)
			{
				string enemyPopInfosForServer = GoeDynamicStatusManager.Instance.BattleData.GetEnemyPopInfosForServer();
				if (!string.IsNullOrEmpty(enemyPopInfosForServer))
				{
					// uprep_infos is one of the raw keys in CreateWWWForm, so this string is
					// inserted into the JSON unquoted and must itself be valid JSON.
					hashtable["uprep_infos"] = enemyPopInfosForServer;
				}
				hashtable["otr_token"] = _otr_token;
			}
		}
		hashtable["untn"] = GoeGenericFunction.Instance.RatioEncript(_useNavigatingTicket.ToString());
		// Princess skill counts, princess item ids and both levels are sent only when battle data
		// exists; BattleAbort sends the same keys from its arguments instead.
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
		{
			hashtable["ppstc"] = GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessSkillCount;
			hashtable["hpstc"] = GoeDynamicStatusManager.Instance.BattleData.FriendPrincessSkillCount;
			hashtable["ppdi"] = GoeUserStatusManager.Instance.GetPrincessItemId();
			hashtable["hpdi"] = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId();
			hashtable["pl"] = GoeUserStatusManager.Instance.GetLevel();
			hashtable["hl"] = GoeDynamicStatusManager.Instance.BattleData.GetFriendLevel();
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("battleresult");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an abandoned battle report. Unlike BattleResult, the battle type and the princess,
	/// dress and level values come in as arguments rather than being read from the battle data.
	/// </summary>
	public void BattleAbort(int _token, int _otr_token, int _retry, int _wave, int _continue, int _continueticket, int _useticket, int _useNavigatingTicket, int _t_bet, int selectBattleType, int _playerprincessskillcount, int _friendprincessskillCount, int _playerdressid, int _frienddressid, int _playerlv, int _friendlv, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BattleAbort);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["token"] = _token;
		hashtable["retry"] = _retry;
		hashtable["wave"] = _wave;
		hashtable["con"] = GoeGenericFunction.Instance.RatioEncript(_continue.ToString());
		hashtable["t_con"] = GoeGenericFunction.Instance.RatioEncript(_continueticket.ToString());
		hashtable["useticket"] = GoeGenericFunction.Instance.RatioEncript(_useticket.ToString());
		hashtable["t_bet"] = GoeGenericFunction.Instance.RatioEncript(_t_bet.ToString());
		// Whether GoeDynamicStatusManager has an instance decides if battle_type is sent, even
		// though the value itself comes from the argument; otr_token follows only when that
		// argument equals 13.
		if (GoeDynamicStatusManager.Instance != null)
		{
			hashtable["battle_type"] = selectBattleType;
			if (selectBattleType == 13)
			{
				hashtable["otr_token"] = _otr_token;
			}
		}
		hashtable["untn"] = GoeGenericFunction.Instance.RatioEncript(_useNavigatingTicket.ToString());
		hashtable["ppstc"] = _playerprincessskillcount;
		hashtable["hpstc"] = _friendprincessskillCount;
		hashtable["ppdi"] = _playerdressid;
		hashtable["hpdi"] = _frienddressid;
		hashtable["pl"] = _playerlv;
		hashtable["hl"] = _friendlv;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("battle_abort");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the news list fetch; the first fetch asks from id 0, later ones from the last stored
	/// news id.
	/// </summary>
	public void GetNewsList(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetNewsList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		if (GoeDynamicStatusManager.Instance.FirstGetNewsList)
		{
			hashtable["news_id"] = 0;
		}
		else
		{
			hashtable["news_id"] = GoeUserStatusManager.Instance.GetLastNewsID();
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getnewslist");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues approval of a friend request, identified by the id of the news entry that carried it.
	/// </summary>
	public void ApprovalFriendRequest(int _id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ApprovalFriendRequest);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["news_id"] = _id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("approvalfriendrequest");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues user deletion with social_id_delete set to 1; the response is handled as NonData.
	/// </summary>
	public void UserDelete(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["social_id_delete"] = 1;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("userdelete");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a ban of the given friend code, which is passed as a string here while most other
	/// friend_cd values are ints; both end up as quoted JSON strings.
	/// </summary>
	public void FriendBan(string _cd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = _cd;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("friend_ban");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an equipment change for the deck currently selected in GoeDynamicStatusManager.
	/// </summary>
	public void ChangeUserEquip(int _wea, int _acc, int _pri, int _pri_acc_1, int _pri_acc_2, int _s_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ChangeUserEquip);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		// Weapon, weapon accessory and princess avatar ids of 0 are sent as -1; the two princess
		// accessory ids and s_id are sent unchanged, so a 0 there stays 0.
		if (_wea == 0)
		{
			_wea = -1;
		}
		if (_acc == 0)
		{
			_acc = -1;
		}
		if (_pri == 0)
		{
			_pri = -1;
		}
		hashtable["weapon_id"] = _wea;
		hashtable["weapon_accessories"] = _acc;
		hashtable["princess_avatar_id"] = _pri;
		hashtable["p_acc_1"] = _pri_acc_1;
		hashtable["p_acc_2"] = _pri_acc_2;
		hashtable["s_id"] = _s_id;
		hashtable["deck_id"] = GoeDynamicStatusManager.Instance.SelectDeck;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("changeuserequip");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an NPC formation change for the selected deck; deck goes out under npc_formation, a
	/// raw key, so it must be a JSON array or object in text form.
	/// </summary>
	public void ChangeNPCFormation(string deck, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ChangeNPCFormation);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["select_deck"] = GoeDynamicStatusManager.Instance.SelectDeck;
		hashtable["npc_formation"] = deck;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("changenpcformation");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues hiring an NPC with the gold spent and the gold left after.
	/// </summary>
	public void HireNPC(long _use, long _after, int _id, int _coin, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.HireNPC);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["use_gold"] = _use;
		hashtable["after_gold"] = _after;
		hashtable["npc_id"] = _id;
		// When the member upgrade cost-off flag is on, the coin value is forced to 0. Here ratio
		// is sent as a plain number, while LevelUPNPC and LearnSkill pass it through RatioEncript.
		if (GoeDynamicStatusManager.Instance.MemberUpGradeCostOffPatch)
		{
			_coin = 0;
		}
		hashtable["ratio"] = _coin;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("hirenpc");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues NPC level-ups along with weapon assignments as bracketed lists. _id and _lv are read
	/// as a pair, and so are _nid and _wid; each ArrayList must hold boxed ints, or the casts
	/// throw.
	/// </summary>
	public void LevelUPNPC(long _use, long _after, ArrayList _id, ArrayList _lv, ArrayList _nid, ArrayList _wid, int _coin, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.LevelUPNPC);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["use_gold"] = _use;
		hashtable["after_gold"] = _after;
		// The emptiness check looks only at _id: ids [10, 11] give "[10,11]" and levels [5, 6]
		// give "[5,6]", while an empty _id sends "[0]" for both keys without reading _lv.
		if (_id.Count != 0)
		{
			string npcList = "[";
			for (int i = 0; i < _id.Count; i++)
			{
				int npcId = (int)_id[i];
				npcList = npcList + npcId.ToString() + ",";
			}
			npcList = npcList.Remove(npcList.Length - 1, 1);
			npcList += "]";
			hashtable["npc_id"] = npcList;
			npcList = "[";
			for (int j = 0; j < _lv.Count; j++)
			{
				int npcLevel = (int)_lv[j];
				npcList = npcList + npcLevel.ToString() + ",";
			}
			npcList = npcList.Remove(npcList.Length - 1, 1);
			npcList += "]";
			hashtable["npc_level"] = npcList;
		}
		else
		{
			hashtable["npc_id"] = "[0]";
			hashtable["npc_level"] = "[0]";
		}
		// Same pattern for weapons, keyed on _nid alone; an empty _nid sends "[0]" for
		// weapon_npc_id and weapon_item_id.
		if (_nid.Count != 0)
		{
			string weaponList = "[";
			for (int k = 0; k < _nid.Count; k++)
			{
				int weaponNpcId = (int)_nid[k];
				weaponList = weaponList + weaponNpcId.ToString() + ",";
			}
			weaponList = weaponList.Remove(weaponList.Length - 1, 1);
			weaponList += "]";
			hashtable["weapon_npc_id"] = weaponList;
			weaponList = "[";
			for (int l = 0; l < _wid.Count; l++)
			{
				int weaponItemId = (int)_wid[l];
				weaponList = weaponList + weaponItemId.ToString() + ",";
			}
			weaponList = weaponList.Remove(weaponList.Length - 1, 1);
			weaponList += "]";
			hashtable["weapon_item_id"] = weaponList;
		}
		else
		{
			hashtable["weapon_npc_id"] = "[0]";
			hashtable["weapon_item_id"] = "[0]";
		}
		// The member upgrade cost-off flag zeroes the coin value before it is encoded.
		if (GoeDynamicStatusManager.Instance.MemberUpGradeCostOffPatch)
		{
			_coin = 0;
		}
		hashtable["ratio"] = GoeGenericFunction.Instance.RatioEncript(_coin.ToString());
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("levelupnpc");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues learning or levelling a skill to after_level, with the gold spent and left.
	/// </summary>
	public void LearnSkill(long _use, long _after, int _id, int _lv, int _coin, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.LearnSkill);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["use_gold"] = _use;
		hashtable["after_gold"] = _after;
		hashtable["skill_id"] = _id;
		hashtable["after_level"] = _lv;
		// This request checks the skill cost-off flag, not the member flag used by HireNPC and
		// LevelUPNPC.
		if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffPatch)
		{
			_coin = 0;
		}
		hashtable["ratio"] = GoeGenericFunction.Instance.RatioEncript(_coin.ToString());
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("learnskill");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a ranking fetch; type 1 maps to the overall connect type and type 2 to the
	/// friend-list connect type.
	/// </summary>
	public void GetRankingListData(int rankingType, int updatePeriod, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		if (rankingType == 1)
		{
			this.ConnectTypelList.Add(GalreBex.ConnectType.GetRankingOverAll);
		}
		else if (rankingType == 2)
		{
			this.ConnectTypelList.Add(GalreBex.ConnectType.GetRankingOverAllFriendList);
		}
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		// Concatenating with an empty string produces text, but CreateWWWForm quotes int values
		// too, so the JSON looks the same either way.
		hashtable["ranking_type"] = string.Empty + rankingType;
		hashtable["update_period"] = updatePeriod;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getrankingdata");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a limited-time ranking fetch and first stores the ranking id in
	/// GoeDynamicStatusManager.PostRankigDataID, so the id is there before the response arrives.
	/// </summary>
	public void GetLimitRankingListData(int rankingType, int rankingID, int ownflag, CallBack.NetWorkCallBack _cb)
	{
		GoeDynamicStatusManager.Instance.PostRankigDataID = rankingID;
		this.CallBackList.Add(_cb);
		if (rankingType == 1)
		{
			this.ConnectTypelList.Add(GalreBex.ConnectType.GetLimitRankingDataAll);
		}
		else if (rankingType == 2)
		{
			this.ConnectTypelList.Add(GalreBex.ConnectType.GetLimitRankingDataFriend);
		}
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		// With ownflag 1, rt is always 1 whatever rankingType is; otherwise rt carries
		// rankingType.
		if (ownflag == 1)
		{
			hashtable["rt"] = 1;
		}
		else
		{
			hashtable["rt"] = rankingType;
		}
		hashtable["rid"] = rankingID;
		hashtable["of"] = ownflag;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("GetLimitRankingData");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a fetch of another user's status by friend code, which is sent as a string.
	/// </summary>
	public void GetRankingUserStatusData(int friendCode, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetUserStatus);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = string.Empty + friendCode;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getuserstatus");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an item refining request. Numbers are turned into strings before queuing; the
	/// optional uep and ep lists are sent only when non-null and non-empty, and cewi only for a
	/// limited set of item categories.
	/// </summary>
	public void GetUpgradeResultData(int _at, long use_gold, long after_gold, int itemID, string coist_item_id, int _coin, int[] _uep, int[] _ep, int _cewi, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetUpgradeResult);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["at"] = string.Empty + _at;
		hashtable["use_gold"] = string.Empty + use_gold;
		hashtable["after_gold"] = string.Empty + after_gold;
		hashtable["refining_item_id"] = string.Empty + itemID;
		hashtable["coist_item_id"] = string.Empty + coist_item_id;
		// A non-empty array such as [4, 8] becomes "[4,8]"; a null or empty array leaves the key
		// out instead of sending an empty list.
		if (_uep != null && _uep.Length != 0)
		{
			string uepText = "[";
			for (int i = 0; i < _uep.Length; i++)
			{
				int uep = _uep[i];
				uepText = uepText + uep.ToString() + ",";
			}
			uepText = uepText.Remove(uepText.Length - 1, 1);
			uepText += "]";
			hashtable["uep"] = uepText;
		}
		if (_ep != null && _ep.Length != 0)
		{
			string epText = "[";
			for (int j = 0; j < _ep.Length; j++)
			{
				int ep = _ep[j];
				epText = epText + ep.ToString() + ",";
			}
			epText = epText.Remove(epText.Length - 1, 1);
			epText += "]";
			hashtable["ep"] = epText;
		}
		// The item upgrade cost-off flag zeroes the coin value before encoding.
		if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOffPatch)
		{
			_coin = 0;
		}
		hashtable["ratio"] = GoeGenericFunction.Instance.RatioEncript(_coin.ToString());
		// cewi is sent only when _at is 2 and the refined item's category from the itemdatas table
		// lies in 1 to 89 or 600 to 689, inclusive: category 45 or 650 includes it, category 90 or
		// 700 does not.
		if (_at == 2)
		{
			GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
			int category = tableData.GetIntFromId(itemID, "category");
			if ((category >= 1 && category <= 89) || (category >= 600 && category <= 689))
			{
				hashtable["cewi"] = _cewi;
			}
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("refiningitem");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the quest list fetch with no parameters.
	/// </summary>
	public void GetQuestListData(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetQuestList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("quest_view");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues clearing of the given quests; the connect type is the same as GetQuestListData, so
	/// the response goes to the same handler although the action is quest_clear.
	/// </summary>
	public void UpdateQuestListData(string questIDsStr, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetQuestList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["quest_ids"] = questIDsStr;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("quest_clear");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the sale of several items: _item maps item id to count, and the total and remaining
	/// gold are sent alongside.
	/// </summary>
	public void SellItem(long _gold, long _after, Hashtable _item, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SellItem);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["sell_gold"] = _gold;
		hashtable["after_gold"] = _after;
		string sellItemIds = string.Empty;
		string sellItemNums = string.Empty;
		// Ids and counts are built in the same loop, so position i in both strings always refers
		// to the same entry: {101: 3, 205: 1} can give "101,205" and "3,1". The order across
		// entries follows Hashtable enumeration.
		foreach (DictionaryEntry dictionaryEntry in _item)
		{
			sellItemIds = sellItemIds + dictionaryEntry.Key.ToString() + ",";
			sellItemNums = sellItemNums + dictionaryEntry.Value.ToString() + ",";
		}
		// Trims the trailing comma from each list.
		sellItemIds = sellItemIds.Remove(sellItemIds.Length - 1);
		sellItemNums = sellItemNums.Remove(sellItemNums.Length - 1);
		hashtable["sell_item_id"] = sellItemIds;
		hashtable["sell_item_num"] = sellItemNums;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("sellitem");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the friend list fetch with no parameters.
	/// </summary>
	public void GetFriendList(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetFriendList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getfriendlist");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues saving tutorial progress; the stored tutorial value is sent as base-16 text without a
	/// prefix, so 255 is sent as "ff".
	/// </summary>
	public void SaveUserTutorial(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["tutorials"] = Convert.ToString(GoeUserStatusManager.Instance.GetTutorialsList(), 16);
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("save_user_tutorial");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a user name change.
	/// </summary>
	public void ChangeUserName(string name, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NameChange);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["user_name"] = name;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("change_user_name");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the slot view request with no parameters.
	/// </summary>
	public void SlotView(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SlotView);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("SlotView");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a slot draw with its type, id, repeat count and pressed button; when isEnjoy is true
	/// the achievement id from GetEnjoySlotAchienvementID is added as a_id.
	/// </summary>
	public void SlotRun(int slot_type, int slot_id, int repeat, int slot_btn, CallBack.NetWorkCallBack _cb, bool isEnjoy)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SlotRun);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["slot_id"] = slot_id;
		hashtable["slot_type"] = slot_type;
		hashtable["repeat"] = repeat;
		hashtable["btn_id"] = slot_btn;
		if (isEnjoy)
		{
			hashtable["a_id"] = GoeGenericFunction.Instance.GetEnjoySlotAchienvementID();
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("SlotRun");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an Android purchase check. signed_data and purchase_data are raw keys in
	/// CreateWWWForm and go into the JSON unquoted, so they must already be JSON text; signature
	/// goes as a quoted string.
	/// </summary>
	public void BuyItemForAndroid(string signed_data, string signature, string purchase_data, int friend_cd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BuyItemForAndroid);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["signed_data"] = signed_data;
		hashtable["signature"] = signature;
		hashtable["purchase_data"] = purchase_data;
		hashtable["friend_cd"] = friend_cd;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("buyitemforandroid");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an iOS purchase check with the receipt sent as a quoted, escaped string.
	/// </summary>
	public void BuyItemForIos(string receipt, int friend_cd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.BuyItemForIos);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["receipt"] = receipt;
		hashtable["friend_cd"] = friend_cd;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("buyitemforios");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the admin popup fetch for the user's language.
	/// </summary>
	public void GetAdminPopup(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.AdminPopup);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["lang_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("admin_popup");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the user popup fetch, sending the last news id and language.
	/// </summary>
	public void GetUserPopup(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.UserPopup);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["news_id"] = GoeUserStatusManager.Instance.GetLastNewsID();
		hashtable["lang_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("user_popup");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the user reset request with no parameters; handled as NonData.
	/// </summary>
	public void DataDelete(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("user_reset");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues cancelling the Facebook link; sns_type 2 here and 1 in TwitterLinkedCancel select the
	/// service for the same action.
	/// </summary>
	public void FacebookLinkedCancel(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["sns_type"] = 2;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("sns_linked_cancel");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues cancelling the Twitter link with sns_type 1.
	/// </summary>
	public void TwitterLinkedCancel(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["sns_type"] = 1;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("sns_linked_cancel");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the takeover view request; TakeoverViewForTitle sends the same action and differs
	/// only in connect type.
	/// </summary>
	public void TakeoverView(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.TakeoverView);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("Takeover_View");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Same request as TakeoverView, routed to a separate connect type for the title screen.
	/// </summary>
	public void TakeoverViewForTitle(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.TakeoverViewForTitle);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("Takeover_View");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues running a takeover with the friend code, pass code and iv, all sent as quoted
	/// strings.
	/// </summary>
	public void TakeoverRun(int friendCode, string friendPassCode, string iv, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.TakeoverRun);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = friendCode;
		hashtable["friend_pass_cd"] = friendPassCode;
		hashtable["iv"] = iv;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("Takeover_Run");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a message to a friend; the text is escaped by CreateWWWForm, so quotes and newlines
	/// in it are kept.
	/// </summary>
	public void PostFriendMessage(string _mes, string _friendcd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = _friendcd;
		hashtable["message"] = _mes;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("postfriendmessage");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues sending an item to a friend.
	/// </summary>
	public void PostFriendGift(int itemID, string _friendcd, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.PostFriendGift);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = _friendcd;
		hashtable["item_id"] = itemID;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("postfriendgift");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the SNS popup request for a quest and SNS type.
	/// </summary>
	public void SNSPopup(int _id, int _type, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.SNSPopup);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["quest_id"] = _id;
		hashtable["sns_type"] = _type;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("sns_popup");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a title change; the quest id argument is sent as title_name_id.
	/// </summary>
	public void ChangeTitleName(int questId, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["title_name_id"] = questId;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("changetitlename");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Fetches banners through StartConnectGetBanner instead of the five lists, passing the
	/// callback, connect type and a freshly generated key directly. isGetBanner is set to true here
	/// and to false by GetTicker and GetTips.
	/// </summary>
	public void GetBanner(CallBack.NetWorkCallBack _cb)
	{
		this.isGetBanner = true;
		string action = GalreBexVariable.Instance.GeneratePassword();
		Hashtable parameters = new Hashtable();
		GalreBexVariable.instance.StartConnectGetBanner(parameters, "banner", _cb, false, GalreBex.ConnectType.GetBanner, action);
	}

	/// <summary>
	/// Queues the review-written request with no parameters.
	/// </summary>
	public void ReviewWrote(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ReViewWrote);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("review_wrote");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the world map request with last news id, language and screen aspect value.
	/// </summary>
	public void WorldMap(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.WorldMap);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["news_id"] = GoeUserStatusManager.Instance.GetLastNewsID();
		hashtable["lang_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["rt"] = (int)GoeSceneManager.Instance.ScreenAcpect;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("world_map");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Sends a billing error record with product id and time string through StartConnectGetBanner,
	/// like GetBanner, but with true as the fourth argument and the NonData connect type;
	/// isGetBanner is left unchanged.
	/// </summary>
	public void LogUserBillingErr(string productId, string bornTime, CallBack.NetWorkCallBack _cb)
	{
		string action = GalreBexVariable.Instance.GeneratePassword();
		Hashtable hashtable = new Hashtable();
		hashtable["product_id"] = productId;
		hashtable["born_time"] = bornTime;
		GalreBexVariable.instance.StartConnectGetBanner(hashtable, "log_user_billing_err", _cb, true, GalreBex.ConnectType.NonData, action);
	}

	/// <summary>
	/// Queues the push device token together with the device model and operating system text
	/// reported by Unity's SystemInfo.
	/// </summary>
	public void PostApnsDevice(string device_token, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.NonData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["device_token"] = device_token;
		hashtable["device_model"] = SystemInfo.deviceModel;
		hashtable["device_version"] = SystemInfo.operatingSystem;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("post_apns_device");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the ticket data fetch with language, platform, friend code and the age type given by
	/// the caller.
	/// </summary>
	public void GetTicketData(CallBack.NetWorkCallBack _cb, int agetype)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetTicketData);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["country_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["platform_type"] = (int)GoeUserStatusManager.Instance.getTerminalType();
		hashtable["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
		hashtable["age_type"] = agetype;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getticketdata");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the URL scheme present request for a collaboration id.
	/// </summary>
	public void UrlSchemePresent(int collabId, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.UrlSchemePresent);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["collab_id"] = collabId;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("url_scheme_present");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the purchase history fetch for the stored friend code.
	/// </summary>
	public void PurchaseHistory(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.PurchaseHistory);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("purchase_history");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Fetches the ticker through StartConnectGetBanner, like GetBanner, but clears isGetBanner
	/// first.
	/// </summary>
	public void GetTicker(CallBack.NetWorkCallBack _cb)
	{
		this.isGetBanner = false;
		string action = GalreBexVariable.Instance.GeneratePassword();
		Hashtable parameters = new Hashtable();
		GalreBexVariable.instance.StartConnectGetBanner(parameters, "ticker", _cb, false, GalreBex.ConnectType.Ticker, action);
	}

	/// <summary>
	/// Clears isGetBanner like GetTicker but goes through the normal queue; the ckey is added
	/// before the callback here, which is harmless because each list still receives exactly one
	/// entry.
	/// </summary>
	public void GetTips(CallBack.NetWorkCallBack _cb)
	{
		this.isGetBanner = false;
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.Tips);
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("tips");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the user deck fetch with no parameters.
	/// </summary>
	public void GetUserDeck(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetUserDeck);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("getuserdeck");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues switching the current deck to the one selected in GoeDynamicStatusManager.
	/// </summary>
	public void ChangeCurrentDeck(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ChangeCurrentDeck);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["deck_id"] = GoeDynamicStatusManager.Instance.SelectDeck;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("changecurrentdeck");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a ticket bonus campaign check with the campaign id stored in GoeDynamicStatusManager,
	/// the product id and a type flag.
	/// </summary>
	public void CheckTicketBonusCampaign(CallBack.NetWorkCallBack _cb, int flg, string product_id)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CheckTicketBonusCampaign);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["country_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["platform_type"] = (int)GoeUserStatusManager.Instance.getTerminalType();
		hashtable["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
		hashtable["type"] = flg;
		hashtable["campaign_id"] = GoeDynamicStatusManager.Instance.TicketCampaignID;
		hashtable["product_id"] = product_id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("check_ticket_bonus_campaign");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the character movie request with no parameters.
	/// </summary>
	public void GetCharacterMoive(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CharacterMovie);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("character_movie");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the cleared-achievement list fetch with no parameters.
	/// </summary>
	public void GetAchievementList(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetAchievementList);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("get_clear_achievement");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues an item mix; every value, including the pre-joined id and count lists, is converted
	/// to text before queuing.
	/// </summary>
	public void GetMixedResultData(long need_gold, long after_gold, string itemIDListStr, string itemNumListStr, int recipe, int comp_id, int select_kouka, int comp_up_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetMixedResult);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["need_gold"] = string.Empty + need_gold;
		hashtable["after_gold"] = string.Empty + after_gold;
		hashtable["mix_item_id"] = string.Empty + itemIDListStr;
		hashtable["mix_item_num"] = string.Empty + itemNumListStr;
		hashtable["recipe"] = string.Empty + recipe;
		hashtable["comp_id"] = string.Empty + comp_id;
		hashtable["select_kouka"] = string.Empty + select_kouka;
		hashtable["comp_up_id"] = string.Empty + comp_up_id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("mixed");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues clearing of the achievements listed in the given string.
	/// </summary>
	public void AchievementClear(string achievementIDsStr, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.AchievementClear);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["achievement_ids"] = achievementIDsStr;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("achievement_clear");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the event stage notification fetch, sending the caller's hash as esph.
	/// </summary>
	public void GetEventStageLocalNotification(string _hash, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetEventStageLocalNotification);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["esph"] = _hash;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("get_event_stage_push");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the purchase campaign fetch with language, platform and friend code.
	/// </summary>
	public void GetPurchaseCampain(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetPurchaseCampain);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["country_type"] = (int)GoeUserStatusManager.Instance.getLaungage();
		hashtable["platform_type"] = (int)GoeUserStatusManager.Instance.getTerminalType();
		hashtable["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("GetPurchaseCampain");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a deck extension for the given index, sending the required count stored in
	/// GoeDynamicStatusManager.
	/// </summary>
	public void ExtensionDeck(int _index, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ExtensionDeck);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["did"] = _index;
		hashtable["ntrde"] = GoeDynamicStatusManager.Instance.NeedExtensionDeckNum;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("extensiondeck");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the start of a search with the four values given by the caller.
	/// </summary>
	public void StartSearch(int sid, int sl, int ai, int st, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.StartSearch);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["sid"] = sid;
		hashtable["sl"] = sl;
		hashtable["ai"] = ai;
		hashtable["st"] = st;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("start_search");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a search result claim using the search token stored in GoeDynamicStatusManager and a
	/// type from the caller.
	/// </summary>
	public void ResultSearch(int type, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.ResultSearch);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["token"] = GoeDynamicStatusManager.Instance.SearchToken;
		hashtable["type"] = type;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("result_search");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the search info fetch with no parameters.
	/// </summary>
	public void GetSearchInfo(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetSearchInfo);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("get_search_info");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a supporter evolution; deck goes under npc_formation, a raw key, so it must be JSON
	/// text like in ChangeNPCFormation.
	/// </summary>
	public void EvolutionSupporter(int sid, int asid, int umid, int un, long use_gold, long after_gold, string deck, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.EvolutionSupporter);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["sid"] = sid;
		hashtable["asid"] = asid;
		hashtable["umid"] = umid;
		hashtable["un"] = un;
		hashtable["use_gold"] = use_gold;
		hashtable["after_gold"] = after_gold;
		hashtable["npc_formation"] = deck;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("evolutionSupporter");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the casino info fetch for a stage.
	/// </summary>
	public void CasinoInfo(int stage_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoInfo);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["stage_id"] = stage_id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_info");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the casino slot start for a stage.
	/// </summary>
	public void CasinoSlotPlanning(int stage_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoSlotPlanning);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["stage_id"] = stage_id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_slot_planning");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the casino slot result, built from the casino info and slot data in
	/// GoeDynamicStatusManager; execution count, bet numbers and the slot enemy values go through
	/// RatioEncript, while token, slot CP, stamina and medal count go as plain values.
	/// </summary>
	public void CasinoSlotResult(int stage_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoSlotResult);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		BriterenCasinoSlotData casinoSlotData = GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData;
		long casinoMedal = GoeUserStatusManager.Instance.GetCasinoMedal();
		string betNumberString = casinoSlotData.GetBetNumberString();
		Hashtable hashtable = new Hashtable();
		hashtable["stage_id"] = stage_id;
		hashtable["token"] = GoeDynamicStatusManager.Instance.casinoInfo.token;
		hashtable["ec"] = GoeGenericFunction.Instance.RatioEncript(GoeDynamicStatusManager.Instance.casinoInfo.executionCount.ToString());
		hashtable["scp"] = GoeDynamicStatusManager.Instance.casinoInfo.slotCP;
		hashtable["cs"] = GoeDynamicStatusManager.Instance.casinoInfo.stamina;
		hashtable["bn"] = GoeGenericFunction.Instance.RatioEncript(betNumberString);
		hashtable["cm"] = casinoMedal;
		hashtable["sei"] = GoeGenericFunction.Instance.RatioEncript(casinoSlotData.enemyId.ToString());
		hashtable["seh"] = GoeGenericFunction.Instance.RatioEncript(casinoSlotData.enemyHp.ToString());
		hashtable["sed"] = GoeGenericFunction.Instance.RatioEncript(casinoSlotData.enemyTotalDamage.ToString());
		hashtable["sdc"] = GoeGenericFunction.Instance.RatioEncript(casinoSlotData.enemyAddDefeatCount.ToString());
		hashtable["sevi"] = GoeGenericFunction.Instance.RatioEncript(casinoSlotData.defeatEventId.ToString());
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_slot_result");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a casino purchase; -1 in men, uc, ac, ut or at leaves that key out, so only the
	/// supplied amounts are sent.
	/// </summary>
	public void CasinoPurchase(int stage_id, int type, int men, long uc, long ac, int ut, int at, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoPurchase);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["stage_id"] = stage_id;
		hashtable["type"] = type;
		if (men != -1)
		{
			hashtable["men"] = men;
		}
		if (uc != -1L)
		{
			hashtable["uc"] = uc;
		}
		if (ac != -1L)
		{
			hashtable["ac"] = ac;
		}
		if (ut != -1)
		{
			hashtable["ut"] = ut;
		}
		if (at != -1)
		{
			hashtable["at"] = at;
		}
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_purchase");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the casino purchase info fetch for a stage.
	/// </summary>
	public void CasinoPurchaseInfo(int stage_id, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoPurchaseInfo);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["stage_id"] = stage_id;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_purchase_info");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a casino prize exchange; num is sent under the key in, with the medal amounts um and
	/// am.
	/// </summary>
	public void CasinoPrizeExchange(int iid, int eid, int num, int um, long am, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoPrizeExchange);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["iid"] = iid;
		hashtable["eid"] = eid;
		hashtable["in"] = num;
		hashtable["um"] = um;
		hashtable["am"] = am;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_prize_exchange");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the casino prize info fetch with the hash stored in GoeDynamicStatusManager.
	/// </summary>
	public void CasinoPrizeExchangeInfo(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.CasinoPrizeExchangeInfo);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["hash"] = GoeDynamicStatusManager.Instance.CasinoPrizeInfoHash;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("casino_prize_exchange_info");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues a fetch of the count for one achievement id.
	/// </summary>
	public void GetNumberOfAchievement(int aid, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetNumberOfAchievement);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["aid"] = aid;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("get_number_of_achievement");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Adds gnoga and gssum to a BattleResult table only when the table, the status manager and its
	/// battle data all exist and the gambler slot's LotResultIndex is above 0; with an index of 0
	/// or less nothing is added.
	/// </summary>
	private void SetGamblerGirlsSlotData(Hashtable hashtable)
	{
		if (hashtable != null && GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null && GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultIndex > 0)
		{
			hashtable["gnoga"] = GoeGenericFunction.Instance.RatioEncript(GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultIndex.ToString());
			hashtable["gssum"] = GoeGenericFunction.Instance.RatioEncript(GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.GetDropItemCountsForServer());
		}
	}

	/// <summary>
	/// Queues the plus-one member request with the two given ids.
	/// </summary>
	public void MemberPlusOne(int iid, int cid, CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.MemberPlusOne);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		hashtable["iid"] = iid;
		hashtable["cid"] = cid;
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("plus_one");
		GalreBexVariable.instance.StartConnect();
	}

	/// <summary>
	/// Queues the server time request, sending the device's local time as 14 digits: four-digit
	/// year, then two digits each for month, day, hour in 24-hour form, minute and second.
	/// </summary>
	public void GetServertime(CallBack.NetWorkCallBack _cb)
	{
		this.CallBackList.Add(_cb);
		this.ConnectTypelList.Add(GalreBex.ConnectType.GetServerTime);
		this.CkeyList.Add(GalreBexVariable.Instance.GeneratePassword());
		Hashtable hashtable = new Hashtable();
		DateTime now = DateTime.Now;
		hashtable["nct"] = now.ToString("yyyyMMddHHmmss");
		this.HashtableList.Add(hashtable);
		this.APIActionList.Add("get_server_time");
		GalreBexVariable.instance.StartConnect();
	}
}
