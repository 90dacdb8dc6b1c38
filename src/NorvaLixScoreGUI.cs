/*
 * Runs the post-battle score screen. Start registers it with NorvaLixManager and zeroes the
 * displays. Init reads the battle's ultimateInfo, fills in the high score, decides whether it was
 * beaten and picks the rank sprite, then starts a timed reveal coroutine. The coroutine counts up
 * four sub-scores and the total one after another, plays the new-high-score and rank tweens, and
 * only at the end enables the next button; taps are ignored until then. A debug mode shows just a
 * panel with the activity log, refreshed every frame.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// バトル終了後のスコア表示画面管理クラス
/// </summary>
public class NorvaLixScoreGUI : NorvaLixGUIBase
{
	public UILabel HighScore;
	public UISprite RankImgae;

	public GoeNumberAnimationGUI[] NumberAnimations;

	public TweenScale OverHighScoreTweenFirst;
	public TweenScale OverHighScoreTween;

	public TweenScale RankSTween;
	public TweenScale RankSTweenFirst;

	public TweenScale NextButtonTween;

	public GameObject HighScoreObject;
	public GameObject NextButton;

	//NEW ITEM GETのプレファブ
	public GameObject newItemGetPrefab;

	//NEW ITEM GETが演出中のフラグ
	bool WaitNewItemGet = false;

	bool isRankS = false;
	bool isOverScore = false;

	private bool nextButtonPermitFlag { get; set; }

	UltimateInfo ultimateInfo;

    public string rankSkillAssetPath;
	public BriterenSkillManager2 rankSkillManager;

    public GameObject debugPanel;
    public UILabel debugLabel;

    private void Awake()
    {
        // Hidden on wake so that only ShowDebugPanelOnly reveals it.
        debugPanel.SetActive( false );
    }

    /*********************************************************************************/
    /// <summary>
    /// 画面表示停止状態
    /// </summary>
    /*********************************************************************************/
    void Start()
	{
		if (NorvaLixManager.Instance)
		{
			NorvaLixManager.Instance.battleScoreGUI = this;
		}
		HighScore.text = "0";
		for (int i = 0; i < NumberAnimations.Length; i++)
		{
			NumberAnimations[i].SetNumber(0);
		}
		// Disabled without animation so the next button cannot be used before the score reveal
		// finishes.
		EnableNextButton(false, false);
	}
	void OnDestroy()
    {
		if (NorvaLixManager.Instance)
		{
			// Clears the manager's reference so it does not keep pointing at a destroyed screen.
			NorvaLixManager.Instance.battleScoreGUI = null;
		}
	}
	public void Init()
	{
		ultimateInfo = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo;

		//ハイスコア表記
		HighScore.text = ultimateInfo.HishScore.ToString();

		// Shrunk to near zero and disabled so the banner starts invisible and a later tween can
		// scale it up.
		OverHighScoreTween.gameObject.transform.localScale = new Vector3(0.0001f, 0.0001f, 1.0f);
		OverHighScoreTween.gameObject.SetActive(false);
		OverHighScoreTween.enabled = false;

		// The comparison is strict, so a total equal to the old high score does not count as
		// beaten. isOverScore is only ever set to true, so calling Init again keeps an earlier
		// true result.
		if (ultimateInfo.HishScore < ultimateInfo.TotalScore)
		{
			isOverScore = true;
		}

		// When the score is beaten, the old high-score display is hidden and the coroutine shows
		// the banner instead.
		if (isOverScore)
		{
			HighScoreObject.SetActive(false);
		}
		else
		{
			HighScoreObject.SetActive(true);
			OverHighScoreTween.gameObject.SetActive(false);
			OverHighScoreTween.enabled = false;
		}

		//ランク表示
		SetRankImage();

		StartCoroutine(StartNumberEffect());
	}

	IEnumerator StartNumberEffect()
	{
		// Timeline: the first number starts at 0.5 s and each later one 0.2 s apart, so the total
		// starts at 1.3 s. The banner and first rank tween follow at 1.5 s, and the second tweens
		// and the next button at 2.0 s.
		yield return new WaitForSeconds(0.5f);
		NumberAnimations[0].SetNumberAnime1(ultimateInfo.CharacterRatioPoint);
		yield return new WaitForSeconds(0.2f);
		NumberAnimations[1].SetNumberAnime1(ultimateInfo.KeriCountPoint);
		yield return new WaitForSeconds(0.2f);
		NumberAnimations[2].SetNumberAnime1(ultimateInfo.CoinPoint);
		yield return new WaitForSeconds(0.2f);
		NumberAnimations[3].SetNumberAnime1(ultimateInfo.ActivityPoint);
		yield return new WaitForSeconds(0.2f);
		NumberAnimations[4].SetNumberAnime1(ultimateInfo.TotalScore);
		yield return new WaitForSeconds(0.2f);
		if (isOverScore)
		{         
			OverHighScoreTween.gameObject.SetActive(true);
			OverHighScoreTweenFirst.enabled = true;
		}

		// The first rank tween plays for every rank; the extra S tween and skill effect follow
		// only for rank S.
		RankSTweenFirst.enabled = true;

		yield return new WaitForSeconds(0.5f);
		if (isOverScore)
		{
			OverHighScoreTween.enabled = true;
		}

		if (isRankS)
		{
			RankSTween.enabled = true;
            // The skill effect runs only when both a manager and a non-empty asset path are
            // assigned.
            if( rankSkillManager != null && !string.IsNullOrEmpty( rankSkillAssetPath ) )
            {
                rankSkillManager.ExecParallelAssetSkill( rankSkillAssetPath );
            }
		}
		EnableNextButton(true, true);
	}

    void ItemGetPerformEnd()
    {
        WaitNewItemGet = false;
    }

	void SetRankImage()
	{
		// The rank depends on the selected stage and the total. Unknown ranks show the S sprite,
		// but isRankS stays false, so no S tween or skill plays.
		NorvaLix.UltimateScoreRank rank = GoeGenericFunction.Instance.GetUltimateScoreRank(GoeDynamicStatusManager.Instance.SelectStageID, ultimateInfo.TotalScore);

		switch (rank)
		{
			case NorvaLix.UltimateScoreRank.RankS:
				RankImgae.spriteName = "ic_rankS_big";				
				break;
			case NorvaLix.UltimateScoreRank.RankA:
				RankImgae.spriteName = "ic_rankA_big";				
				break;
			case NorvaLix.UltimateScoreRank.RankB:
				RankImgae.spriteName = "ic_rankB_big";				
				break;
			case NorvaLix.UltimateScoreRank.RankC:
				RankImgae.spriteName = "ic_rankC_big";
				break;
			default:
				RankImgae.spriteName = "ic_rankS_big";				
				break;
		}
		isRankS = false;
		if (rank == NorvaLix.UltimateScoreRank.RankS)
			isRankS = true;

		// Starts the rank image at near-zero size so RankSTweenFirst can grow it.
		RankImgae.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0f);
		RankSTween.enabled = false;
	}

	public void EnableNextButton(bool flag, bool anim)
	{
		if(NextButton != null)
		{
			NextButton.SetActive(flag);

			if (anim && NextButtonTween != null)
			{
				// Replays the button's tween from its beginning each time the button is shown with
				// animation.
				NextButtonTween.Play(true);
				NextButtonTween.Reset();
			}
		}

		// The flag is set even when NextButton is null, so taps are gated by this value alone.
		nextButtonPermitFlag = flag;
	}

	void TapNextButton()
	{
		// Taps before EnableNextButton(true, ...) are ignored, which keeps the screen from
		// advancing during the reveal.
		if (nextButtonPermitFlag == false)
		{
			return;
		}

		pushButton(NorvaLix.BattleMenu.ScoreNext);
	}

	protected override void Update()
	{
		base.Update();

		// Set only by ShowDebugPanelOnly; after that, the label is refreshed every frame.
		if (isDebugUpdate)
		{
			DebugUpdate();
		}
	}

	bool isDebugUpdate = false;

	void DebugUpdate()
	{
		if (GoeDynamicStatusManager.Instance.BattleData == null
			|| GoeDynamicStatusManager.Instance.BattleData.ultimateInfo == null)
		{
			return;
		}

		debugLabel.text = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.GetTotaleActivityLog();
	}

	public override void ShowWindow(bool sw)
	{
		// In debug mode the window is hidden first, so every request runs a hide followed by the
		// requested state.
		if (isDebugUpdate)
        {
			base.ShowWindow(false);
		}

		base.ShowWindow(sw);
	}

	public void ShowDebugPanelOnly()
	{
		if (debugPanel == null || debugLabel == null)
		{
			return;
		}

		debugPanel.SetActive(true);

		ShowWindow(true);

		// Disables only the panel named ScoreGUIPanel, so the score visuals stay hidden while the
		// debug panel shows.
		for (int i = 0; i < myPanels.Length; ++i)
		{
			if (myPanels[i] != null)
			{
				if (myPanels[i].name.Equals("ScoreGUIPanel"))
                {
					myPanels[i].enabled = false;
				}
			}
		}

        isDebugUpdate = true;
	}
}
