/*
 * Fills one row of a ranking list: name, score, rank text or top-three icon, job icons, and a name
 * colour that marks the local player, a friend or anyone else. SetListItemValue fills the plain
 * ranking row. SetLimitListItemValue fills the variant row, which adds up to four member icons and
 * the tokyu badge. Both store the friend code first, because IsFriend and GetFriendCd read that
 * stored value rather than a parameter. The top-three icon placement reads the GameObject's own
 * name, so renaming a row object changes where that icon lands.
 */
using UnityEngine;

/// <summary>
/// ListView リストの項目単位の制御 : ユーザランク
/// </summary>
public class GoeRankingSubViewChildListItem : MonoBehaviour
{
    /// <summary>
    /// 決定ボタン連結UIButton
    /// </summary>
	public UIButtonMessage GoToStatusUIButtonMessage;
    /// <summary>
    /// ドラッグパネルの参照
    /// </summary>
    public UIDragPanelContents DragPanelContents;
    /// <summary>
    /// ランク順位アイコン画像
    /// </summary>
    public UISprite RankNumberIcon;
    /// <summary>
    /// ランキング順位
    /// </summary>
    public UILabel rankingRank;
    /// <summary>
    /// 限界突破の画像
    /// </summary>
    public UISlicedSprite ic_LimitrankingRank;
    /// <summary>
    /// 限界突破の画像(++)
    /// </summary>
    public UISlicedSprite ic_LimitrankingRankPm;
    /// <summary>
    /// 限界突破の背景画像
    /// </summary>
    public UISlicedSprite fr_LimitrankingRank;
    /// <summary>
    /// ユーザー名
    /// </summary>
    public UILabel rankingUserName;
    /// <summary>
    /// スコア
    /// </summary>
    public UILabel rankingUserScore;
    /// <summary>
    /// ランクバナー
    /// </summary>
    public UISlicedSprite rankingBackground;
    /// <summary>
    /// キャラクターアイコン
    /// </summary>
    public NorvaLixRouletteIcon characterIcon;
    /// <summary>
    /// キャラ2アイコン
    /// </summary>
    public NorvaLixRouletteIcon characterIcon2;
    /// <summary>
    /// キャラ3アイコン
    /// </summary>
    public NorvaLixRouletteIcon characterIcon3;
    /// <summary>
    /// キャラ4アイコン
    /// </summary>
    public NorvaLixRouletteIcon characterIcon4;
    /// <summary>
    /// キャラ5アイコン
    /// </summary>
    public NorvaLixRouletteIcon characterIcon5;
    /// <summary>
    /// フレンドコード
    /// </summary>
    private int _friendCD = 0;
    /// <summary>
    /// 順位アイコン名
    /// </summary>
    private string RankNumberIconUIName1 = "ic_ranking_1";
    /// <summary>
    /// Sprite names for ranks 2 and 3; SetBgSpriteNameUI picks one of the three names by exact
    /// rank.
    /// </summary>
    private string RankNumberIconUIName2 = "ic_ranking_2";
    private string RankNumberIconUIName3 = "ic_ranking_3";
    /// <summary>
    /// 順位画像ポジション
    /// </summary>
    private Vector3 RankNumberIconUIPos1 = new Vector3(-174F, 204F, -220F);
    /// <summary>
    /// Each rank has its own scale. Positions 1 and 2 serve rows whose object name starts with 01
    /// or 02. Position 3 is the fallback for every other row and the only position used for rank 3.
    /// </summary>
    private Vector3 RankNumberIconUIScl1 = new Vector3(90F, 68F, 1F);
    private Vector3 RankNumberIconUIPos2 = new Vector3(-170F, 200F, -220F);
    private Vector3 RankNumberIconUIScl2 = new Vector3(80F, 60F, 1F);
    private Vector3 RankNumberIconUIPos3 = new Vector3(-178F, 35F, -220F);
    private Vector3 RankNumberIconUIScl3 = new Vector3(62F, 52F, 1F);
    /// <summary>
    /// ランク背景スプライト名
    /// </summary>
    private string[] rank1SpriteNameArr = new string[] { "fr_ra_bg1st_01", "fr_ra_bg1st_02", "fr_ra_bg1st_03"};
    /// <summary>
    /// GetBgSpriteNameArr returns one of these three arrays by rank, and the rank-3 array is also
    /// returned for any rank other than 1 or 2.
    /// </summary>
    private string[] rank2SpriteNameArr = new string[] { "fr_ra_bg2nd_01", "fr_ra_bg2nd_02", "fr_ra_bg2nd_03"};
    private string[] rank3SpriteNameArr = new string[] { "fr_ra_bg3rd_01", "fr_ra_bg3rd_02", "fr_ra_bg3rd_03"};

    /// <summary>
    /// 自分色
    /// </summary>
    private Color RankColorSelf = new Color(0, 175.0f / 255.0f, 1);
    /// <summary>
    /// 知らない人色
    /// </summary>
    private Color RankColorOther = new Color(1, 90.0f / 255.0f, 75.0f / 255.0f);
    /// <summary>
    /// 友達色
    /// </summary>
    private Color RankColorFriend = new Color(100.0f / 255.0f, 1, 80.0f / 255.0f);

    /// <summary>
    /// 表示中指示
    /// </summary>
    public bool isValid = true;

    /// <summary>
    /// ユーザー名の色を取得
    /// </summary>
    public Color GetTitleColor()
    {
        // Returns the colour last set by either SetListItemValue method; before the first call it
        // is whatever the label had in the scene.
        return rankingUserName.color;
    }
    /// <summary>
    /// ランクアイテムの値設定
    /// </summary>
    /// <param name="name">プレイヤー名</param>
    /// <param name="score">スコア</param>
    /// <param name="rank">順位</param>
    /// <param name="charcterLevel">キャラクターレベル</param>
    /// <param name="jobID">ジョブID</param>
    /// <param name="friendCd">フレンドコード</param>
    /// <param name="titleNameID">称号ID</param>
    public void SetListItemValue(string name, long score, int rank, int charcterLevel, int jobID, int friendCd, int titleNameID)
    {
        // Stored before anything else because IsFriend, called below, reads this field rather than
        // the parameter.
        _friendCD = friendCd;
        rankingUserName.text = name;
        // Concatenating with an empty string turns the long into its decimal text, e.g. 12345
        // becomes "12345".
        rankingUserScore.text = "" + score;
        if (rankingRank != null)
        {
			// Ranks up to 100 show the number followed by the text for ID 2003011, e.g. rank 7
			// gives "7" plus that text. Any rank above 100 shows only the text for ID 2003012. The
			// label is skipped when it is not assigned.
			if (rank <= 100) {
                rankingRank.text = "" + rank + GoeDataTableManager.Instance.GetText(2003011);
			} else {
                rankingRank.text = GoeDataTableManager.Instance.GetText (2003012);
			}
        }
        // The second SetIconJob argument is false for this leading character, while SetMemberIcon
        // passes true for the extra members.
        characterIcon.SetIconJob(jobID,false);
        characterIcon.SetLevel(charcterLevel);
        bool isFriend = IsFriend();
        string[] bgSpriteNameArr = GetBgSpriteNameArr(rank);
        // The local player's own code is checked first, so a row for yourself gets the self colour
        // even when friend data exists for that code.
        if (friendCd == GoeUserStatusManager.Instance.GetFriendCode())
        {
            rankingUserName.color = RankColorSelf;
        }
        else if (isFriend)
        {
            rankingUserName.color = RankColorFriend;
        }
        else
        {
            rankingUserName.color = RankColorOther;
        }
    }

    /// <summary>
    /// 限界突破ランクアイテムの値設定
    /// </summary>
    /// <param name="name">プレイヤー名</param>
    /// <param name="score">スコア</param>
    /// <param name="rank">順位</param>
    /// <param name="charcterLevel">キャラクターレベル</param>
    /// <param name="jobID">ジョブID</param>
    /// <param name="friendCd">フレンドコード</param>
    /// <param name="titleNameID">称号ID</param>
    public void SetLimitListItemValue(string name, long score, int rank, int charcterLevel, int jobID, int friendCd, int titleNameID, int jobID2, int jobID3, int jobID4, int jobID5, string tokyu, string tokyuPm)
    {
        // Stored first for the same reason as in SetListItemValue: IsFriend reads the field.
        _friendCD = friendCd;
        rankingUserName.text = name;
        rankingUserScore.text = "" + score;
		// Ranks 1 to 3 blank the rank text and show a sprite icon. Ranks 4 to 100 show the number
		// plus text 2003011 and hide the icon. Ranks above 100 show text 2003012 and hide the
		// icon. A rank of 0 or below also takes the first branch, where SetBgSpriteNameUI changes
		// nothing and the icon keeps its previous sprite.
		if (rank <= 100) {
			if (rank <= 3) {
				// Unity's bool conversion of a component is false when the reference is unassigned
				// or destroyed, so the label and icon are optional in this branch.
				if (rankingRank) rankingRank.text = "";
				if (RankNumberIcon) {
					SetBgSpriteNameUI(rank);
					RankNumberIcon.enabled = true;
				}
			} else {
                if (rankingRank) rankingRank.text = "" + rank + GoeDataTableManager.Instance.GetText (2003011);
				RankNumberIcon.enabled = false;
			}
		} else {
            if (rankingRank) rankingRank.text = GoeDataTableManager.Instance.GetText (2003012);
			RankNumberIcon.enabled = false;
		}
        characterIcon.SetIconJob(jobID,false);
        characterIcon.SetLevel(charcterLevel);
		// Member slots are optional. Each assigned slot gets its job icon and attribute from the
		// matching jobID2 to jobID5.
		if (characterIcon2) {
			SetMemberIcon (characterIcon2, jobID2);
		}
		if (characterIcon3) {
			SetMemberIcon (characterIcon3, jobID3);
		}
		if (characterIcon4) {
			SetMemberIcon (characterIcon4, jobID4);
		}
		if (characterIcon5) {
			SetMemberIcon (characterIcon5, jobID5);
		}

        bool isFriend = IsFriend();
        string[] bgSpriteNameArr = GetBgSpriteNameArr(rank);
        if (friendCd == GoeUserStatusManager.Instance.GetFriendCode())
        {
            rankingUserName.color = RankColorSelf;
        }
        else if (isFriend)
        {
            rankingUserName.color = RankColorFriend;
        }
        else
        {
            rankingUserName.color = RankColorOther;
        }
		
        //リミットブレイクランクの有無によって表示を決定
        if (!string.IsNullOrEmpty(tokyu))
        {
            // A non-empty tokyu enables the icon and frame. Their sprite names are built by
            // prefixing "ic" and "fr" to tokyu. The extra badge shows only when tokyuPm is
            // non-empty, and it uses tokyuPm itself as its sprite name. A null or empty tokyu
            // hides all three sprites.
            ic_LimitrankingRank.enabled = true;
            fr_LimitrankingRank.enabled = true;
            ic_LimitrankingRank.spriteName = "ic"+tokyu;
            fr_LimitrankingRank.spriteName = "fr"+tokyu;
            if(tokyuPm.Length > 0)
            {
                ic_LimitrankingRankPm.enabled = true;
                ic_LimitrankingRankPm.spriteName = tokyuPm;
            }else{
                ic_LimitrankingRankPm.enabled = false;
            }
        }
        else
        {
            ic_LimitrankingRank.enabled = false;
            fr_LimitrankingRank.enabled = false;
            ic_LimitrankingRankPm.enabled = false;
        }
    }

	/// <summary>
	/// Sets the job icon first, then the attribute looked up from the same job ID. An attribute of
	/// 0 from GetCharaAttributeID is passed on as -1.
	/// </summary>
	private void SetMemberIcon(NorvaLixRouletteIcon icon, int jobID)
	{
		int attribute = 0;
		icon.SetIconJob(jobID,true);
		attribute = GoeGenericFunction.Instance.GetCharaAttributeID(jobID);
		if (attribute == 0) attribute = -1;
		icon.SetAttribute(attribute);
	}

    /// <summary>
    /// フレンドコード取得
    /// </summary>
    public int GetFriendCd()
    {
        return _friendCD;
    }
    /// <summary>
    /// フレンドかどうか判断
    /// </summary>
    public bool IsFriend()
    {
        // Looks up friend data keyed by the stored friend code as decimal text, e.g. 1024 becomes
        // "1024". Any non-null entry counts as a friend.
        GoeFriendStatusClass.FriendStatusStr data = GoeUserStatusManager.Instance.GetFriendData("" + _friendCD);
        if (data == null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// ランクから背景スプライト名配列を取得
    /// </summary>
    private string[] GetBgSpriteNameArr(int rank)
    {
        // Exact matches only: rank 1 and rank 2 get their own arrays, and every other value,
        // including 0 or 100, falls through to the rank-3 array.
        if (rank == 1)
        {
            return rank1SpriteNameArr;
        }
        else if (rank == 2)
        {
            return rank2SpriteNameArr;
        }
        return rank3SpriteNameArr;
    }

    /// <summary>
    /// ランクからUIの順位アイコンを決める
    /// </summary>
    private void SetBgSpriteNameUI(int rank)
    {
        // Only ranks 1, 2 and 3 change the icon. Any other rank leaves its sprite, scale and
        // position as they were.
        string objectName = this.gameObject.name;
        if (rank == 1)
        {
            RankNumberIcon.spriteName = RankNumberIconUIName1;
            RankNumberIcon.transform.localScale = RankNumberIconUIScl1;
            // Rows whose object name starts with 01 or 02 get the rank-specific position, and all
            // other rows reuse position 3, with the rank's own scale kept.
            if (objectName.StartsWith("01") || objectName.StartsWith("02"))
            {
                RankNumberIcon.transform.localPosition = RankNumberIconUIPos1;
            }
            else
            {
                RankNumberIcon.transform.localPosition = RankNumberIconUIPos3;
            }
        }
        else if (rank == 2)
        {
            RankNumberIcon.spriteName = RankNumberIconUIName2;
            RankNumberIcon.transform.localScale = RankNumberIconUIScl2;
            if (objectName.StartsWith("01") || objectName.StartsWith("02"))
            {
                RankNumberIcon.transform.localPosition = RankNumberIconUIPos2;
            }
            else
            {
                RankNumberIcon.transform.localPosition = RankNumberIconUIPos3;
            }
        }
        else if (rank == 3)
        {
            RankNumberIcon.spriteName = RankNumberIconUIName3;
            RankNumberIcon.transform.localPosition = RankNumberIconUIPos3;
            RankNumberIcon.transform.localScale = RankNumberIconUIScl3;
        }
    }
}
