/*
 * Plays a timed crafting-result animation on a 4x4 grid of front and back panel renderers. The
 * panels show question marks and then flip to block textures; the recipe icon fills the center 2x2
 * and the source icons drop into single cells. The panels then flip back to the result icon,
 * followed by optional big-success scaling and effects, rank stars and a rank skill. StartMixMove
 * stores the ids, starts StartMixMoveSub by name and waits on the isAnimation and then isCancel
 * flags. Touch input, through inputTouchDownEvent and cancelEvent, either aborts the running
 * sequence or releases the final wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeMixedMovie : MonoBehaviour
{
	public Animation polyAnimation;
	public BriterenSkillManager2 mainSkillManager;

	/// <summary>
	/// Each panel array is indexed as a 4x4 grid with cell index y * 4 + x; setAllTexture writes
	/// indices 0 to 15 of the renderer arrays, so those arrays need at least 16 entries.
	/// </summary>
	public Transform[] frontTransforms;
	public Transform[] backTransforms;
	public Renderer[] frontRenderers;
	public Renderer[] backRenderes;
    public MeshFilter[] frontMeshFilters;
    public MeshFilter[] backMeshFilters;

	public Transform[] starTransforms;
    public UISprite[] starSprites;
	/// <summary>
	/// Horizontal gap in local units between neighbouring rank stars; SettingStar centres the row
	/// around x = 0 using it.
	/// </summary>
	public int starDistance = 90;

	public string starSkillAssetPath;
	/// <summary>
	/// Indexed by star count minus one in rankSkill; counts beyond its length reuse the last entry.
	/// </summary>
	public string[] rankSkillAssetPath;
    public BriterenSkillManager2 rankSkillManager;

	public GameObject mixPolygonPrefab;
	public string mixPolygonSkillAssetPath;
	public GameObject mixCenterPolygonPrefab;

	public GoeMixedMoviePolygon mixFlashPolygon;

	public Texture2D blockTexture;
	public Texture2D questionTexture;

	public Transform scalingTransform;

	public TweenPosition screenTween;

	public float mixPolygonAnimationTime = 0.3f;
	public float mixPolygonEffectStartTime = 0.2f;

	/// <summary>
	/// isAnimation is true while StartMixMoveSub runs, enableCancel turns true once the first flip
	/// starts, and isCancel releases the final wait in StartMixMove; a touch can set isCancel
	/// before StartMixMove runs, and StartMixMove clears it again.
	/// </summary>
	private bool isAnimation;
	private bool enableCancel;
	private bool isCancel;

	/// <summary>
	/// Holds only the non-zero source ids; startSourceItem maps positions through a 12-entry table,
	/// so at most 12 can be shown.
	/// </summary>
	private List<int> sourceItemIds = new List<int>();
	/// <summary>
	/// Temporary polygons created during the sequence; the coroutines destroy their own, and
	/// cancelEvent destroys any that are still alive.
	/// </summary>
	private List<GameObject> spawnedPolygons = new List<GameObject>();
	private int resultItemId;
	private int recipeItemId;
	private int resultBigSuccessItemId;
	private int resultItemStarNum;

	public GoeSoundSetup startSe;
	public float startSeDelayTime;
	public GoeSoundSetup endFanfareSe;
	public GoeSoundSetup panelSe;
	public float panelSeFtoBstartTime;
	public float panelSeBtoFstartTime;
	public float panelSeIntervalTime = 0.1f;
	public GoeSoundSetup sourceSe;
	public GoeSoundSetup recipeSe;
	public GoeSoundSetup resultSe;
	public float resultSeDelayTime;

	public float addEffectDelayTime;
	public float addEffectFadeInTime;
	public float addEffectWaitTime;
	public float addEffectFadeOutTime;

	public float startWaitTime = 0.5f;
	public float inWaitTime = 1f;
	public float FtoBwaitTime = 1f;
	public float recipeCenterWaitTime = 1f;
	public float sourceStartWaitTime = 1f;
	public float sourceDelayTime = 0.2f;
	public float sourceEndWaitTime = 1f;
	public float BtoFwaitTime = 2f;
	public float bigAnimeTime = 1.0f;
	public float smallAnimeTime = 0.3f;
	public float starStartWaitTime = 1.0f;
	public float starDelayTime = 0.2f;
	public float addEffectPower = 1.0f;

	/// <summary>
	/// Durations of the three big-success scale phases (grow, dip, final grow); they also stretch
	/// the flash timing and the wait before the result texture swap.
	/// </summary>
	private float time1st = 1f;
	private float time2nd = 0.1f;
	private float time3rd = 1f;

	/// <summary>
	/// Each delay is the gap from the previous big-success burst, and each position is a local
	/// position for the effect object; getEffectDelay turns the gaps into cumulative start times.
	/// </summary>
	private float delay1st = 0.3f;
	private Vector3 pos1 = new Vector3(-320f, 300f, 0f);

	private float delay1to2 = 0.18f;
	private Vector3 pos2 = new Vector3(176f, -305f, 0f);

	private float delay2to3 = 0.18f;
	private Vector3 pos3 = new Vector3(-320f, -250f, 0f);

	private float delay3to4 = 0.18f;
	private Vector3 pos4 = new Vector3(240f, 300f, 0f);

	private float delay4to5 = 0.18f;
	private Vector3 pos5 = new Vector3(360f, -140f, 0f);

	private float delay5to6 = 0.18f;
	private Vector3 pos6 = new Vector3(0, 0, 0);

	[SerializeField]
	private GameObject effectPrefab;
	public GameObject EffectPrefab
	{
		set { effectPrefab = value; }
		get { return effectPrefab; }
	}

	private string bsEffectName = "P_GUI_Skill:Create_Item_Super_01";
	private string bsEffect2Name = "P_GUI_Skill:Create_Item_Super_02";

	public GameObject[] spritesBigSuccess;

	public GameObject[] spritesSuccess;
	
	public bool isBigSuccess;

	/// <summary>
	/// Sums the gaps up to burst number, so with the defaults burst 3 starts at 0.3 + 0.18 + 0.18 =
	/// 0.66 s; 0 and 6 both give 0.3 + 5 * 0.18 = 1.2 s, and any other number gives 0.
	/// </summary>
	private float getEffectDelay(int number)
	{
		switch (number)
		{
			case 1:
				return delay1st;
			case 2:
				return delay1st + delay1to2;
			case 3:
				return delay1st + delay1to2 + delay2to3;
			case 4:
				return delay1st + delay1to2 + delay2to3 + delay3to4;
			case 5:
				return delay1st + delay1to2 + delay2to3 + delay3to4 + delay4to5;
			case 0:
			case 6:	
				float a = 0;
				a = delay1st + delay1to2 + delay2to3 + delay3to4 + delay4to5 + delay5to6;
				return a;
		}

		return 0f;
	}
	
	/// <summary>
	/// Row r lists, for a result with r + 1 stars, the 1-based star indices in pop order from the
	/// centre outwards; for example the 4-star row pops stars 2, 3, 1, 4. Trailing zeros are never
	/// read, because StartMixMoveSub reads only the first star-count columns.
	/// </summary>
	private byte[,] starPopOrder = {{1, 0, 0, 0, 0, 0, 0, 0},
							{1, 2, 0, 0, 0, 0, 0, 0},
							{2, 1, 3, 0, 0, 0, 0, 0},
							{2, 3, 1, 4, 0, 0, 0, 0},
							{3, 2, 4, 1, 5, 0, 0, 0},
							{3, 4, 2, 5, 1, 6, 0, 0},
							{4, 3, 5, 2, 6, 1, 7, 0},
							{4, 5, 3, 6, 2, 7, 1, 8}};

	public GoeRank8StarFlash[] Rank8StarFlash;

	/// <summary>
	/// The handler is attached only while enabled, so touches on a disabled object cannot cancel or
	/// release the movie.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
	}
	
	/// <summary>
	/// Uses the normal result id as the big-success id too, so a big success shows the same item.
	/// </summary>
	public IEnumerator StartMixMove(int resultItemId, int recipeItemId, List<int> sourceItemIds)
	{
		yield return StartCoroutine(StartMixMove(resultItemId, recipeItemId, sourceItemIds, resultItemId));
	}

	/// <summary>
	/// Yields until the whole movie has played and a touch has released it, then runs the exit
	/// tween and stops the rank-8 flashes.
	/// </summary>
	public IEnumerator StartMixMove(int resultItemId, int recipeItemId, List<int> sourceItemIds, int reusltBigSuccessID)
	{

		if (spritesSuccess != null && 0 < spritesSuccess.Length)
		{
			foreach (GameObject stamp in spritesSuccess)
			{
				stamp.SetActive(false);
			}
		}

		if (spritesBigSuccess != null && 0 < spritesBigSuccess.Length)
		{
			foreach (GameObject stamp in spritesBigSuccess)
			{
				stamp.SetActive(false);
			}
		}

		this.resultItemId = resultItemId;
		this.recipeItemId = recipeItemId;
		this.sourceItemIds.Clear();
		for (int i = 0; i < sourceItemIds.Count; i++)
		{
			if (sourceItemIds[i] != 0)
			{
				this.sourceItemIds.Add(sourceItemIds[i]);
			}
		}

		this.resultBigSuccessItemId = reusltBigSuccessID;

		// Cancel stays locked until the first flip; the flags are reset here so a second run does
		// not inherit a previous cancel.
		this.enableCancel = false;
		this.isCancel = false;
		isAnimation = true;
		StartCoroutine("StartMixMoveSub");

		// On a cancel both loops end at once, because cancelEvent sets isAnimation false and
		// isCancel true together; on a normal finish the second loop waits for a touch.
		while (isAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		while (!isCancel)
		{
			yield return new WaitForEndOfFrame();
		}

		// Runs after either ending; the rank-8 loop is stopped by name because it would otherwise
		// repeat forever.
		screenTween.enabled = true;
		GoeSoundManager2.Instance.PlayPresetSe("P_SE01_019");

		yield return new WaitForSeconds(0.5f);

		StopCoroutine("loopstartRank8FlashEfefct");
		for (int i = 0; i < Rank8StarFlash.Length; i++)
		{
			Rank8StarFlash[i].StopFlashEffect();
			Rank8StarFlash[i].StopFadeEffect();
		}

		yield break;
	}

	/// <summary>
	/// Started by name so cancelEvent can stop it; the steps below are timed by yields, and most
	/// later visuals are iTween or delayed coroutines that keep running on their own.
	/// </summary>
	private IEnumerator StartMixMoveSub()
	{
		scalingTransform.localScale = Vector3.one;

		// The big-success id is used only when big success is set and the id is positive;
		// otherwise the normal result is used for the star count and the rank-8 check.
		int resultID = resultItemId;
		if(isBigSuccess && 0 < resultBigSuccessItemId){
			resultID = resultBigSuccessItemId;
		}

		// The star count is the table rank plus one, falling back to a single star when the id is
		// not in the table; with a rank of 2, three stars are shown.
		resultItemStarNum = 1;
		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(tdata.ContainsId(resultID)){
			resultItemStarNum = tdata.GetIntFromId(resultID,"rank")+1;
		} else { 
			Debug.LogWarning("作成結果アイテムテーブルが取得できません->"+resultID);
		}

		// Positions the active stars but leaves every star hidden, because startStar shows them
		// one by one later.
		SettingStar(resultItemStarNum-1);

		setRankStarSprite(resultItemStarNum);
		// Front panels start grey and fully transparent and the grid is hidden, so nothing shows
		// during startWaitTime.
		setAllColor(true, new Color(0.5f, 0.5f, 0.5f, 0f));
		scalingTransform.gameObject.SetActive(false);

		yield return new WaitForSeconds(startWaitTime);

		// The question texture is applied with offset 0 and scale 1, so the front panels share one
		// texture laid over the whole grid.
		setAllTexture(true, questionTexture, Vector2.zero, Vector2.one);
		scalingTransform.gameObject.SetActive(true);

		polyAnimation.Play("in");
		StartCoroutine(startDelaySe(startSe, startSeDelayTime));

		// Three queued colour tweens: fade in to grey by 0.1 s, flash white at 0.5 s, and return
		// to grey at 0.6 s.
		setAllColorAnimation(true, new Color(0.5f, 0.5f, 0.5f, 1f), 0.1f, 0f);
		setAllColorAnimation(true, new Color(1f, 1f, 1f, 1f), 0.1f, 0.5f);
		setAllColorAnimation(true, new Color(0.5f, 0.5f, 0.5f, 1f), 0.1f, 0.6f);

		yield return new WaitForSeconds(inWaitTime);

		// The back faces get the block texture before the front-to-back flip reveals them.
		setAllTexture(false, blockTexture, Vector2.zero, Vector2.one);

		polyAnimation.Play("F_B");
		setPanelSe(panelSeFtoBstartTime, panelSeIntervalTime);
		// From here a touch calls cancelEvent instead of being ignored.
		enableCancel = true;

		yield return new WaitForSeconds(FtoBwaitTime);

		// The recipe step is awaited, so the source items start only after the center 2x2 holds
		// the recipe icon and sourceStartWaitTime has passed.
		yield return StartCoroutine("startCenterItem");

		yield return new WaitForSeconds(sourceStartWaitTime);

		// Sources start in pairs: items 0 and 1 together, then a pause of sourceDelayTime, then
		// items 2 and 3, and so on.
		for (int i = 0; i < sourceItemIds.Count; i++)
		{
			StartCoroutine("startSourceItem", i);

			if (i % 2 == 1)
			{
				yield return new WaitForSeconds(sourceDelayTime);
			}
		}

		yield return new WaitForSeconds(sourceEndWaitTime);
		
		// The back-to-front flip reveals the normal result icon; a big success swaps in its own
		// icon later.
		setAllTexture(true, resultItemId);

		polyAnimation.Play("B_F");
		StartCoroutine(startDelaySe(resultSe, resultSeDelayTime));

		// On a big success the flash stays up through all three scale phases plus both final
		// animations, instead of the configured wait and fade-out.
		if (isBigSuccess)
		{
			mixFlashPolygon.StartFlashAnimation(addEffectDelayTime, addEffectFadeInTime + time1st + time2nd, time3rd + bigAnimeTime + smallAnimeTime + 0.1f, 0.05f, addEffectPower);
		}
		else
		{
			mixFlashPolygon.StartFlashAnimation(addEffectDelayTime, addEffectFadeInTime, addEffectWaitTime, addEffectFadeOutTime, addEffectPower);
		}

		yield return new WaitForSeconds(BtoFwaitTime);


		// A big success grows to 1.1 over time1st; otherwise the growth takes bigAnimeTime.
		if (isBigSuccess)
		{
			iTween.ScaleTo(scalingTransform.gameObject, iTween.Hash("islocal", true, "easetype", iTween.EaseType.linear, "time", time1st, "scale", new Vector3(1.1f, 1.1f, 1.1f)));
		}
		else
		{
			iTween.ScaleTo(scalingTransform.gameObject, iTween.Hash("islocal", true, "easetype", iTween.EaseType.linear, "time", bigAnimeTime, "scale", new Vector3(1.1f, 1.1f, 1.1f)));
		}


		// With the defaults the scale reaches 1.1 at 1 s, dips to 1.05 by 1.1 s and grows to 1.75
		// by 2.1 s.
		if (isBigSuccess)
		{
			iTween.ScaleTo(scalingTransform.gameObject, iTween.Hash("delay", time1st, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "time", time2nd, "scale", new Vector3(1.05f, 1.05f, 1.05f)));
			iTween.ScaleTo(scalingTransform.gameObject, iTween.Hash("delay", time1st + time2nd, "islocal", true, "easetype", iTween.EaseType.easeOutCirc, "time", time3rd, "scale", new Vector3(1.75f, 1.75f, 1.75f)));
		}
			

		// Six bursts fire at the cumulative getEffectDelay times, the last at the centre, while
		// this coroutine waits out the full scale sequence.
		if (isBigSuccess)
		{		
			PlayBSEffect(pos1, getEffectDelay(1), bsEffectName);
			PlayBSEffect(pos2, getEffectDelay(2), bsEffectName);
			PlayBSEffect(pos3, getEffectDelay(3), bsEffectName);
			PlayBSEffect(pos4, getEffectDelay(4), bsEffectName);
			PlayBSEffect(pos5, getEffectDelay(5), bsEffectName);
			PlayBSEffect(pos6, getEffectDelay(6), bsEffectName);

			yield return new WaitForSeconds(time1st + time2nd + time3rd);
		}


		// The big-success icon replaces the front texture 0.75 s after this point, during the
		// later animation.
		if (isBigSuccess)
		{
			setAllTexture(true, resultBigSuccessItemId, 0.75f);
		}
		

		// The stamps appear after bigAnimeTime, and the second burst fires at the centre 0.1 s
		// before the shrink ends, at 1.0 + 0.3 - 0.1 = 1.2 s with the defaults.
		if (isBigSuccess)
		{
			PlayBigSuccessSpriteEffect(bigAnimeTime);
			PlayBSEffect(pos6, bigAnimeTime + smallAnimeTime - 0.1f, bsEffect2Name);
		}
		else
		{
			PlaySuccessSpriteEffect(bigAnimeTime);
		}
		
		// Both outcomes shrink to half size after bigAnimeTime, with the fanfare starting at the
		// same moment.
		iTween.ScaleTo(scalingTransform.gameObject, iTween.Hash("delay", bigAnimeTime, "islocal", true, "easetype", iTween.EaseType.easeOutQuint, "time", smallAnimeTime, "scale", new Vector3(0.5f, 0.5f, 0.5f)));
		StartCoroutine(startDelaySe(endFanfareSe, bigAnimeTime));

		yield return new WaitForSeconds(starStartWaitTime);
		// スターの登場演出
		for (int i = 0; i < resultItemStarNum; i++)
		{
			// Star number i comes from the row for this star count, converted from 1-based to a
			// starTransforms index; with 3 stars the indices are 1, 0, 2.
			StartCoroutine("startStar", starPopOrder[resultItemStarNum - 1, i] - 1);

			yield return new WaitForSeconds(starDelayTime);
		}

		// ランク演出スキルの発動
		rankSkill(resultItemStarNum);

        // ランクが８以上の時はフラッシュ演出	
		if (GoeGenericFunction.Instance.CheckItemRankIsOver8(resultID))
		{
			// The flash loop is started by name so it can be stopped by name from StartMixMove and
			// cancelEvent.
			startRank8FlashEfefct();
		}

		// Releases the first wait in StartMixMove, and a touch from now on releases the second.
		isAnimation = false;
		yield break;
	}

	/// <summary>
	/// Queues eight panel sounds spaced by interval; delay 0.2 and interval 0.1 play them at 0.2,
	/// 0.3, up to 0.9 s.
	/// </summary>
	private void setPanelSe(float delay, float interval)
	{
		float t = delay;
		for (int i = 0; i < 8; i++)
		{
			StartCoroutine(startDelaySe(panelSe, t));
			t += interval;
		}
	}

	private IEnumerator startDelaySe(GoeSoundSetup se, float delay)
	{
		// Delays of a millisecond or less skip the yield, so the sound plays without waiting.
		if (delay > 0.001f)
		{
			yield return new WaitForSeconds(delay);
		}

		se.Play();
		yield break;
	}

	// 中央のポリゴンを表示
	private IEnumerator startCenterItem()
	{
		// The temporary polygon is parented to the parent of scalingTransform with a unit local
		// transform, so it is not affected by that transform's scale tweens.
		GameObject obj = Instantiate(mixCenterPolygonPrefab);
		spawnedPolygons.Add(obj);
		Transform t = obj.transform;
		t.parent = scalingTransform.parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;


		GoeMixedMoviePolygon mmp = obj.GetComponent<GoeMixedMoviePolygon>();
		Texture2D tex; Vector2 uv; Vector2 scl;
		GoeIconManager2.Instance.GetItemTextureAndUV(recipeItemId, out tex, out uv, out scl);
		Material m = mmp.targetRenderer.material;
		m.mainTexture = tex; m.mainTextureOffset = uv; m.mainTextureScale = scl;

		recipeSe.Play();
		yield return new WaitForSeconds(recipeCenterWaitTime);

		// After the wait the recipe icon is painted across the center 2x2 back cells and the
		// temporary polygon is removed; its list entry then reads as null.
		setTexture2x2(false, recipeItemId);
		Destroy(obj);
		yield break;
	}

	// インデックスの位置にポリゴンを表示
	private IEnumerator startSourceItem(int i)
	{
		// Maps source order to grid cells so successive items alternate between opposite ends of
		// the grid, for example cells 0 and 15; an index of 12 or more goes past the table.
		int[] sourcePanelIndexs = { 0, 15, 1, 14, 2, 13, 3, 12, 7, 8, 11, 4 };

		int index = sourcePanelIndexs[i];
		int itemId = sourceItemIds[i];

		// The polygon starts at the world position of the target back cell, moved 0.1 toward the
		// camera along z.
		Vector3 pos = backTransforms[index].position;
		pos.z -= 0.1f;	// とりあえず立方体の一部を見せるように
		Quaternion rot = Quaternion.identity;
		GameObject obj = Instantiate(mixPolygonPrefab);
		spawnedPolygons.Add(obj);
		Transform t = obj.transform;
		t.parent = scalingTransform.parent;
		t.position = pos;
		t.localRotation = rot;
		t.localScale = Vector3.one;

		GoeMixedMoviePolygon mmp = obj.GetComponent<GoeMixedMoviePolygon>();
		Texture2D tex; Vector2 uv; Vector2 scl;
		GoeIconManager2.Instance.GetItemTextureAndUV(itemId, out tex, out uv, out scl);
		Material m = mmp.targetRenderer.material;
		m.mainTexture = tex; m.mainTextureOffset = uv; m.mainTextureScale = scl;

		// スキルの起動
		float animeTime = mixPolygonEffectStartTime;
		// The skill fires mixPolygonEffectStartTime after the polygon appears, at the polygon's
		// position.
		yield return new WaitForSeconds(animeTime);

		if (!string.IsNullOrEmpty(mixPolygonSkillAssetPath))
		{
			mainSkillManager.ExecParallelAssetSkill(pos, rot, 0, 0, mixPolygonSkillAssetPath, 0f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, false, 0f, 0, 10000, 0, false);
		}

		// アイテムの移動
		animeTime = Mathf.Max(mixPolygonAnimationTime - animeTime + 0.05f, 0f);
		// The remaining time is mixPolygonAnimationTime minus the time already waited plus 0.05,
		// clamped at 0; the defaults give 0.3 - 0.2 + 0.05 = 0.15 s.
		if (animeTime > 0.01f)
		{
			yield return new WaitForSeconds(animeTime);
		}
		
		Destroy(obj);

		// Turns the cell index back into grid coordinates; for example cell 14 gives x 2, y 3.
		int ix = index % 4; int iy = index / 4;
		setTexture1x1(ix, iy, false, itemId);
		sourceSe.Play();

		yield break;
	}

	/// <summary>
	/// Gives every cell the same offset and scale, so a single image covers the grid.
	/// </summary>
	private void setAllTexture(bool front, Texture2D tex, Vector2 tuv, Vector2 tscl)
	{
		Renderer[] renderers = front ? frontRenderers : backRenderes;
		for (int i = 0; i < 16; i++)
		{
			Material m = renderers[i].material;
			m.mainTexture = tex;
			m.mainTextureOffset = tuv;
			m.mainTextureScale = tscl;
		}
	}

	private void setAllTexture(bool front, int itemId)
	{
		StartCoroutine(execSetAllTexture(front, itemId, 0));
	}

	private void setAllTexture(bool front, int itemId, float delay)
	{
		StartCoroutine(execSetAllTexture(front, itemId, delay));
	}

	/// <summary>
	/// The id is first mapped through GetIconID before the icon lookup; this path runs after the
	/// delay.
	/// </summary>
	private IEnumerator execSetAllTexture(bool front, int itemId, float delay)
	{
		yield return new WaitForSeconds(delay);
		itemId = GoeUserStatusManager.Instance.GetIconID(itemId);
		Texture2D tex; Vector2 uv; Vector2 scl;
		GoeIconManager2.Instance.GetItemTextureAndUV(itemId, out tex, out uv, out scl);
		setAllTexture(front, tex, uv, scl);
	}

	/// <summary>
	/// Fits a whole icon onto cell (x, y), writing the renderer at y * 4 + x.
	/// </summary>
	private void setTexture1x1(int x, int y, bool front, Texture2D tex, Vector2 tuv, Vector2 tscl)
	{
		Renderer[] renderers = front ? frontRenderers : backRenderes;
		Material m = renderers[y * 4 + x].material;
		m.mainTexture = tex;
		// The offset removes x icon widths and 3 - y icon heights, and the scale is four times the
		// icon size; for a cell whose mesh u starts at x / 4, x = 2 gives 0.5 * 4 * tscl + tuv - 2
		// * tscl = tuv, the icon's left edge.
		m.mainTextureOffset = tuv + new Vector2(-tscl.x * x, -tscl.y * (3 - y));
		m.mainTextureScale = tscl * 4;
	}

	private void setTexture1x1(int x, int y, bool front, int itemId)
	{
		Vector2 tuv; Vector2 tscl;
		Texture2D tex;
		GoeIconManager2.Instance.GetItemTextureAndUV(itemId, out tex, out tuv, out tscl);
		setTexture1x1(x, y, front, tex, tuv, tscl);
	}

	/// <summary>
	/// Cells 5, 6, 9 and 10 are the centre 2x2 of the grid; a doubled scale and a half-icon offset
	/// map u from 0.25 to 0.75 onto tuv to tuv + tscl.
	/// </summary>
	private void setTexture2x2(bool front, Texture2D tex, Vector2 tuv, Vector2 tscl)
	{
		Renderer[] renderers = front ? frontRenderers : backRenderes;
		int[] indexs = { 5, 6, 9, 10 };
		foreach(int index in indexs)
		{
			Material m = renderers[index].material;
			m.mainTexture = tex;
			m.mainTextureOffset = tuv + new Vector2(-tscl.x * 0.5f, -tscl.y * 0.5f);
			m.mainTextureScale = tscl * 2;
		}
	}

	private void setTexture2x2(bool front, int itemId)
	{
		Vector2 tuv; Vector2 tscl;
		Texture2D tex;
		GoeIconManager2.Instance.GetItemTextureAndUV(itemId, out tex, out tuv, out tscl);
		setTexture2x2(front, tex, tuv, tscl);
	}

	/// <summary>
	/// The delay key is left out below 0.01 s, so those tweens start at once.
	/// </summary>
	private void setAllColorAnimation(bool front, Color col, float time, float delay)
	{
		Renderer[] renderers = front ? frontRenderers : backRenderes;
		for (int i = 0; i < renderers.Length; i++)
		{
			if (delay > 0.01f)
			{
				iTween.ColorTo(renderers[i].gameObject, iTween.Hash("color", col, "delay", delay, "easetype", iTween.EaseType.linear, "time", time));
			}
			else
			{
				iTween.ColorTo(renderers[i].gameObject, iTween.Hash("color", col, "easetype", iTween.EaseType.linear, "time", time));
			}
		}
	}

	/// <summary>
	/// Setting the colour through the material property gives each renderer its own material
	/// instance.
	/// </summary>
	private void setAllColor(bool front, Color col)
	{
		Renderer[] renderers = front ? frontRenderers : backRenderes;
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material.color = col;
		}
	}

    /// <summary>
    /// rank is the star count minus one; the first x is -starDistance * rank / 2, so 3 stars at 90
    /// apart sit at -90, 0 and 90.
    /// </summary>
    private void SettingStar(int rank)
    {
        int first_position_x = starDistance * rank / -2;
        for (byte i = 0; i < starTransforms.Length; i++)
        {
            var starObject = starTransforms[i].gameObject;
            if (i <= rank)
            {
                EnableStar(starObject, first_position_x);
                first_position_x += starDistance;
            }
            else
            {
                DisableStar(starObject);
            }
        }
    }

    /// <summary>
    /// Places the star but keeps it inactive until startStar shows it.
    /// </summary>
    private void EnableStar(GameObject starObject, int xPosition)
    {
        starObject.transform.localPosition = new Vector3(xPosition,
                                                   starObject.transform.localPosition.y,
                                                   starObject.transform.localPosition.z);
        starObject.SetActive(false);
    }

    private void DisableStar(GameObject starObject)
    {
        starObject.SetActive(false);
    }

	private void setupStarts(int starNum)
	{
		float x = starDistance;
		float y = 0f;
		if (starNum % 2 == 0)
		{
			y -= x * 0.5f;
		}

		setRankStarSprite(starNum);

		for (int i = 0; i < starTransforms.Length; i++)
		{
			Transform t = starTransforms[i];
			if (i < starNum)
			{
				t.localPosition = new Vector3(y, 0f, 0f);
				y += i % 2 > 0 ? -((i+1) * x) : ((i+1) * x);
				t.gameObject.SetActive(false);
			}
			else
			{
				t.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Star count is turned into a zero-based rank and clamped at 0; with no sprites assigned,
	/// nothing changes.
	/// </summary>
	private void setRankStarSprite(int starNum)
	{
		int rank = starNum - 1;
		if( rank < 0 ) { rank = 0; }

		if(starSprites == null || starSprites.Length <= 0){ return; }

		GoeGenericFunction.Instance.UpdateRankStarSpriteIconBig(rank, starSprites);
	}

	/// <summary>
	/// Runs to completion in one step: shows the star, plays its tween forward and fires the star
	/// skill.
	/// </summary>
	private IEnumerator startStar(int index)
	{
		GameObject obj = starTransforms[index].gameObject;
		obj.SetActive(true);

		UITweener tweener = obj.GetComponent<UITweener>();
		tweener.Play(true);

		StarSkill(obj, starSkillAssetPath);
		yield break;
	}

	/// <summary>
	/// The skill runs only if the star object has its own skill manager and a skill path is set.
	/// </summary>
	private void StarSkill(GameObject go, string skillName)
	{
		BriterenSkillManager2 skillManager = go.GetComponent<BriterenSkillManager2>();
		if (skillManager && !string.IsNullOrEmpty(skillName))
		{
			skillManager.ExecParallelAssetSkill(skillName);
		}
	}

	public void PlayBSEffect(Vector3 pos)
	{
		PlayBSEffect(pos, 0f, bsEffectName);
	}

	/// <summary>
	/// Each call waits in its own coroutine, but all calls move the same effectPrefab object, so
	/// each burst fires from the position set last.
	/// </summary>
	public void PlayBSEffect(Vector3 pos, float delay, string effectName)
	{
		StartCoroutine(ExecPlayBSEffect(pos, delay, effectName));
	}

	IEnumerator ExecPlayBSEffect(Vector3 pos, float delay, string effectName)
	{

		if (0f < delay)
		{
			yield return new WaitForSeconds(delay);
		}

		effectPrefab.transform.localPosition = pos;
		BriterenSkillManager2 skillManager = effectPrefab.GetComponent<BriterenSkillManager2>();

		if (skillManager && !string.IsNullOrEmpty(effectName))
		{
			skillManager.ExecParallelAssetSkill(effectName);
		}
	}

	private void PlayBigSuccessSpriteEffect(float delay = 0)
	{
		if (delay < 0f)
		{
			delay = 0f;
		}

		StartCoroutine(ExecPlayBigSuccessSpriteEffect(delay));
	}

	/// <summary>
	/// Each stamp plays its scale tween; its finish handler replaces it with a 0.3 s ease-out
	/// settle from 0.8 to 1 and clears itself, so the settle plays only once. Stamps start 0.3 s
	/// apart.
	/// </summary>
	private IEnumerator ExecPlayBigSuccessSpriteEffect(float delay)
	{
		yield return new WaitForSeconds(delay);

		if (spritesBigSuccess != null && 0 < spritesBigSuccess.Length)
		{
			foreach (GameObject stamp in spritesBigSuccess)
			{
				stamp.SetActive(true);
				TweenScale ts = stamp.GetComponent<TweenScale>();
				ts.onFinished = delegate(UITweener tween)
				{
					ts.Reset();
					ts.method = UITweener.Method.EaseOut;
					ts.from = new Vector3(0.8f, 0.8f, 1f);
					ts.to = Vector3.one;
					ts.duration = 0.3f;
					ts.onFinished = null;
					ts.Play(true);
				};

				ts.Play(true);
				yield return new WaitForSeconds(0.3f);
			}
		}
	}

	private void FadeOutBigSuccessSpriteEfect(float delay)
	{
		StartCoroutine(ExecFadeOutBigSuccessSpriteEfect(delay));
	}

	private IEnumerator ExecFadeOutBigSuccessSpriteEfect(float delay)
	{
		yield return new WaitForSeconds(delay);

		if (spritesBigSuccess != null && 0 < spritesBigSuccess.Length)
		{
			foreach (GameObject stamp in spritesBigSuccess)
			{
				stamp.GetComponent<TweenAlpha>().Play(true);
				
				TweenScale ts = stamp.GetComponent<TweenScale>();
				ts.method = UITweener.Method.EaseIn;
				ts.from = new Vector3(5f, 5f, 1f);
				ts.to = Vector3.one;
				ts.duration = 0.3f;
				ts.onFinished = null;
				ts.Play(false);
			}
		}
	}

	private void PlaySuccessSpriteEffect(float delay = 0)
	{
		if (delay < 0f)
		{
			delay = 0f;
		}
		
		StartCoroutine(ExecPlaySuccessSpriteEffect(delay));
	}

	/// <summary>
	/// Each stamp runs its position tween and then a 0.2 s ease-out move from where it stopped back
	/// to the origin; the handler clears itself so that second move runs once.
	/// </summary>
	private IEnumerator ExecPlaySuccessSpriteEffect(float delay)
	{
		yield return new WaitForSeconds(delay);
				
		if (spritesSuccess != null && 0 < spritesSuccess.Length)
		{
			foreach (GameObject stamp in spritesSuccess)
			{
				stamp.SetActive(true);
				TweenPosition tp = stamp.GetComponent<TweenPosition>();
				tp.onFinished = delegate(UITweener tween)
				{
					tp.Reset();
					tp.method = UITweener.Method.EaseOut;
					tp.from = tp.to;
					tp.to = Vector3.zero;
					tp.duration = 0.2f;
					tp.onFinished = null;
					tp.Play(true);
				};

				tp.Play(true);
				yield return new WaitForSeconds(0.3f);
			}
		}
	}

	// ランク演出スキルの発動
	private void rankSkill(int rank)
	{
		// rank is 1-based; a rank above the number of paths uses the last one, so 8 stars with 5
		// paths uses index 4.
		string skillName = string.Empty;
		if (rank <= rankSkillAssetPath.Length)
		{
			skillName = rankSkillAssetPath[rank - 1];
		}
		else
		{
			skillName = rankSkillAssetPath[rankSkillAssetPath.Length - 1];
		}

		if (rankSkillManager && !string.IsNullOrEmpty(skillName))
		{
			rankSkillManager.ExecParallelAssetSkill(skillName);
		}
	}

	private void startRank8FlashEfefct()
	{
		StartCoroutine("loopstartRank8FlashEfefct");
		return;
	}

	/// <summary>
	/// Repeats until stopped by name: a staggered start of every flash, a 2 s hold, then every
	/// flash stops.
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
	

	/// <summary>
	/// The flashes start 0.05 s apart in array order.
	/// </summary>
	private IEnumerator startRank8FlashEfefctFunction()
	{
		for (int i = 0; i < Rank8StarFlash.Length; i++)
		{
			Rank8StarFlash[i].StartFlashEffect();
			Rank8StarFlash[i].StartFadeEffect();

			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Only coroutines started by name stop here; delayed sounds, texture swaps, sprite effects,
	/// bursts and iTween tweens started earlier keep running.
	/// </summary>
	private void cancelEvent()
	{
		StopCoroutine("startStar");
		StopCoroutine("startCenterItem");
		StopCoroutine("startSourceItem");
		StopCoroutine("StartMixMoveSub");
		StopCoroutine("loopstartRank8FlashEfefct");

		// Polygons that have already destroyed themselves compare equal to null and are skipped.
		foreach (GameObject spawned in spawnedPolygons)
		{
			if (spawned != null)
			{
				Destroy(spawned);
			}
		}
		spawnedPolygons.Clear();

		 for (int i = 0; i < Rank8StarFlash.Length; i++)
        {
            Rank8StarFlash[i].StopFlashEffect();
            Rank8StarFlash[i].StopFadeEffect();
        }

		// Setting both flags ends both waits in StartMixMove at once, so the exit tween starts on
		// the next frame.
		isAnimation = false;
		isCancel = true;
		return;
	}

	/// <summary>
	/// While the movie runs, a touch cancels only after the first flip and only once; after it
	/// ends, the first touch releases StartMixMove.
	/// </summary>
	private void inputTouchDownEvent(Vector2 pos)
	{
		if (isAnimation)
		{
			if (enableCancel && !isCancel)
			{
				cancelEvent();
			}
		}
		else
		{
			if (!isCancel)
			{
				isCancel = true;
			}
		}

		return;
	}

}
