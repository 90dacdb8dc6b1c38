/*
 * Fills one MVP boss ranking entry: labels for title, period, name, score and rank, with a medal
 * sprite for ranks 1 to 3, plus a princess and a soldier avatar placed under a given parent.
 * Avatar placement reads parallel two-entry arrays, using index 0 for horizontal layout and 1
 * otherwise. SetMainViewItemAvata fetches or creates the avatars, and ChangeAvataSizePos later
 * re-applies their scale and position for the scene's current orientation.
 */
using UnityEngine;

public class GoeRankingMVPBossListItem : MonoBehaviour 
{
	public UIButtonMessage GoMVPSubViewUIButtonMessage;
	public UILabel rankingInfoTitle;
	public UILabel rankingInfoPeriod;
	public UILabel rankingUserName;
	public UILabel rankingScore;
	public UILabel rankingRank;
	public UISlicedSprite rankingRankIcon;
	public BriterenAvatar avaPrincess;
	public BriterenAvatar avaSolider;

    /// <summary>
    /// Each of these arrays holds index 0 for horizontal and 1 for vertical layout, so all must
    /// keep the same length.
    /// </summary>
    private Vector3[] mainView_AvataLocalPosition_Princess =
    {
        new Vector3(-50f, -200f, -100f),
        new Vector3(-80f, -330f, -100f)
    };
    private Vector3[] mainView_AvataLocalPosition_Solider =
    {
        new Vector3(50f, -145f, -100f),
        new Vector3(58f, -232f, -220f)
    };
    private Vector3[] mainView_AvataLocalRotation_Princess =
    {
        new Vector3(0, 145f, 0),
        new Vector3(0, 145f, 0)
    };
    private Vector3[] mainView_AvataLocalRotation_Solider =
    {
        new Vector3(0, 140f, 0),
        new Vector3(0, 140f, 0)
    };
    private float[] mainView_AvataScale = 
    {
        80,
        140
    };

	/// <summary>
	/// Indexed by rank minus one, so rank 2 picks the second name.
	/// </summary>
	private string[] top3RankIconName = {"ic_ranking_1", "ic_ranking_2", "ic_ranking_3"};

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void SetListItemValue(string title, string name, string period, long score, int rank)
	{
		rankingInfoTitle.text = title;
		rankingUserName.text = name;
		rankingInfoPeriod.text = period;
		// A negative score or rank leaves its label blank; zero still shows, so rank 0 becomes 0位
		// with no icon.
		if (score < 0)
		{
			rankingScore.text = string.Empty;
		}
		else
		{
			rankingScore.text = string.Empty + score;
		}
		if ( rank < 0 )
		{
			rankingRank.text = string.Empty;
		}
		else
		{
			rankingRank.text = string.Empty + rank + "位";
		}

		if (rank > 0 && rank <= 3)
		{
			rankingRankIcon.enabled = true;
			rankingRankIcon.spriteName = top3RankIconName[rank-1];
		}
		else
		{
			rankingRankIcon.enabled = false;
		}
	}

    public void SetMainViewItemAvata(
        GameObject parentObj,
        string princessAvatarName,
        string soliderAvatarName,
        int pPrincessItemID,
        int pWeaponID,
        int pSkillLv,
        bool IsHorizontal = true,
        int pAccseID1 = 0,
        int pAccseID2 = 0
    )
    {
        int idxMV = IsHorizontal ? 0 : 1;

        // 姫を作成
        avaPrincess = GoeAvatarManager.Instance.GetAvatar(princessAvatarName, true);
        // An existing avatar with this name is reused; only when none is found is an empty
        // princess built from the item and accessory IDs.
        if (avaPrincess == null)
        {
            avaPrincess = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(princessAvatarName, pPrincessItemID, pAccseID1, pAccseID2, true);
        }
        // Parenting happens before the local angles and position are set, so those values are
        // relative to parentObj.
        avaPrincess.myTransform.parent = parentObj.transform;
        avaPrincess.SetScale(mainView_AvataScale[idxMV], mainView_AvataScale[idxMV], 0.7f);
        avaPrincess.myTransform.localEulerAngles = mainView_AvataLocalRotation_Princess[idxMV];
        avaPrincess.myTransform.localPosition = mainView_AvataLocalPosition_Princess[idxMV];
        avaPrincess.SetRendererLayer(8);

        // 剣士を作成
        int jobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(pWeaponID);
        avaSolider = GoeAvatarManager.Instance.GetAvatar(soliderAvatarName, true);
        if (avaSolider == null)
        {
            avaSolider = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(soliderAvatarName, jobID, pWeaponID, pSkillLv,true);
        }
        avaSolider.myTransform.parent = parentObj.transform;
        avaSolider.SetScale(mainView_AvataScale[idxMV], mainView_AvataScale[idxMV], 0.7f);
        avaSolider.myTransform.localEulerAngles = mainView_AvataLocalRotation_Solider[idxMV];
        avaSolider.myTransform.localPosition = mainView_AvataLocalPosition_Solider[idxMV];
        avaSolider.SetRendererLayer(8);
    }

    /// <summary>
    /// AVATAの大きさと位置を調整する(Local)
    /// </summary>
    public void ChangeAvataSizePos()
    {
        // Unlike SetMainViewItemAvata, orientation comes from the scene rather than a parameter,
        // scale is written to localScale equally on all axes instead of through SetScale, and
        // rotation is left as it was.
        bool eIsHorizontal = GoeRankingScene.IsHorizontal();
        int idxMV = eIsHorizontal ? 0 : 1;

        // Avatars that SetMainViewItemAvata never assigned are skipped.
        if ((bool)avaPrincess)
        {
            avaPrincess.myTransform.localScale = Vector3.one * mainView_AvataScale[idxMV];
            avaPrincess.myTransform.localPosition = mainView_AvataLocalPosition_Princess[idxMV];
        }
        if ((bool)avaSolider)
        {
            avaSolider.myTransform.localScale = Vector3.one * mainView_AvataScale[idxMV];
            avaSolider.myTransform.localPosition = mainView_AvataLocalPosition_Solider[idxMV];
        }
    }
}
