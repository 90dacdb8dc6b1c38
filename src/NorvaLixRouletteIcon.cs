/*
 * Drives one character icon in the battle roulette from a NorvaLixController2. SetUp picks the
 * icon texture from the character's job and NPC status, spawns a frame for allies or enemies, and
 * shows the level, the attribute badge and the remaining shot-forbidden turns. It also starts or
 * stops a dying blink. SetUp subscribes UpdateOnChangeBuff to the controller's buff-change event
 * so the shot-wait badge follows later buff changes, and OnDisable removes that listener. The
 * blink runs as a coroutine that shares the dyingRunning and dyingStop flags with SetDying, so
 * repeated calls reuse a running loop rather than starting another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//********************************************************************************
/// <summary>
/// バトルのキャラアイコン用のシェーダを管理するクラス
/// </summary>
//********************************************************************************
public class NorvaLixRouletteIcon : MonoBehaviour
{
    private const int iconTextureYokoCount = 8;

    /// <summary>
    /// Slots of a party's icon row: 0 is the player, 1..4 the deck's NPCs, 5 the friend.
    /// </summary>
    public enum ICON_INDEX {
        FRIEND = 5,
    }

	//プレハブ
	public Renderer iconRenderer;
	public GameObject iconFramePrefab;
	public UISprite iconAttribute;
	   
	//内部メンバ

	public int IconID { get; set; } // 識別子として現在使われているusrIDを受け取るプロパティ


	public bool NPCFlag { get; set; }

    readonly int princessIconNo;
    int level;


    public UILabel iconLabel;

	public Transform guiTransform;
	int nowIconID = 0;

	public Color baseColor;
	public Color dyingColor;
	public float dyingColorSpeed = 1;

	bool dyingRunning = false;
	bool dyingStop = false;

    [SerializeField]
	GameObject shotWaitingObject; // シュート不可状態であることを示すオブジェクト
	[SerializeField]
	UILabel labelShotWaitCount; // シュート不可残りターン

	NorvaLixController2 targetBC;

    public readonly int offsetIconNo = 2;
    readonly int questionIconNo = 1;

	public Transform myTransform;

	public Texture[] iconTextureList;

    public void SetUp(NorvaLixController2 bc)
    {
		// Own characters keep the controller's NPC flag. For any other player type the flag is
		// replaced: it is true only when the job counts as a collaboration character or passes the
		// Musu member job check.
		bool isNpc = bc.IsNpc();

		if (bc.GetPlayerType() != PlayerType.MINE)
		{
            bool isCollaborationChara = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(bc.charaJob);
			isNpc = isCollaborationChara ? true : false;

            if (GoeDataTableManager.Instance.IsMusuMemberJobIDCheck(bc.charaJob))
            {
                isNpc = true;
            }
		}
		// isNpc is passed negated to GetIconTexture, so its second argument is true for non-NPC
		// icons.
		SetIconJob(bc.charaJob, isNpc);
		SetIconFrame(bc.GetPlayerType());
		SetLevel(bc.level);
		SetDying(bc.CheckDying());

		if (NorvaLixManager.Instance.IsAttributeBattle())
		{
			SetAttribute(bc.attributeType);
		}
		else
		{
			SetAttribute(NorvaLix.AttributeType.None);
		}

		GoeBuff2 iBuff = bc.GetBuff(NorvaLix.BuffType.ForbidShot);
		SetShotWaitState(iBuff);

		// Keeps the shot-wait badge current after this call; OnDisable removes the listener again.
		bc.changeBuffEvent.AddListener(UpdateOnChangeBuff);

		// Stored so that OnDisable can unsubscribe and GetTargetBC can return the controller.
		this.targetBC = bc;

		// IconID holds the job ID, which is not what GetIconID returns: nowIconID changes only
		// through SetIconPrincess and SetIconQuestion.
		this.IconID = bc.charaJob;
		this.NPCFlag = isNpc;
	}

	public void UpdateOnChangeBuff(NorvaLixController2 bc)
    {
		GoeBuff2 iBuff = bc.GetBuff(NorvaLix.BuffType.ForbidShot);
		SetShotWaitState(iBuff);
	}

    void OnDisable()
    {
		// Stays null when SetUp never ran, so there is nothing to unsubscribe; Unity's boolean
		// test also skips a destroyed controller.
		if (targetBC)
		{
			targetBC.changeBuffEvent.RemoveListener(UpdateOnChangeBuff);
		}

    }

	/// <summary>
	/// アイコンテクスチャを適応する
	/// </summary>
	void SetTexture(Texture tex)
	{
		if(tex == null)
		{
			return;
		}
		// Renderer.material gives this renderer its own material instance, so the texture change
		// does not spread to other icons sharing the asset.
		Material mat = iconRenderer.material;
		mat.mainTexture = tex;
	}

    /// <summary>
    /// アイコンテクスチャを適応する
    /// </summary>
    public void SetIcon(int iconid)
	{
        Debug.LogError("廃止した処理が使用されています…！！");
	}
	public void SetIconPrincess()
    {
		nowIconID = princessIconNo;
		SetTexture(GoeCharaIconList.Instance.GetPrincessIcon());
	}
	public void SetIconQuestion()
	{
		nowIconID = questionIconNo;
		SetTexture(GoeCharaIconList.Instance.GetQuestionIcon());
	}

	/// <summary>
	/// アイコン枠のテクスチャインデックスを指定する
	/// </summary>
	public void SetIconFrame(byte playerType)
    {
		if(iconFramePrefab == null)
		{
			return;
		}
		// MINE gets no frame. ALLY uses texture offset u = 0 and ENEMY u = 0.5, so each shows a
		// different horizontal region of the frame texture. Any other value creates nothing.
		switch(playerType)
		{
			case PlayerType.MINE:
				break;
			case PlayerType.ALLY:
                CreateIconFrame(0, 0f);
				break;
			case PlayerType.ENEMY:
                CreateIconFrame(0.5f, 0f);
				break;
		}
	}

    /// <summary>
    /// ジョブIDからアイコンテクスチャを指定する
    /// </summary>
    public void SetIconJob(int jobid, bool isNpc = false)
    {
		SetTexture(GoeCharaIconList.Instance.GetIconTexture(jobid, !isNpc));
	}

    /// <summary>
    /// レベルの表示状態を指定
    /// </summary>
    public void SetDrawLevel(bool state)
    {
		if (iconLabel)
		{
			iconLabel.enabled = state;
		}
	}

    /// <summary>
    /// レベル数値を適応する
    /// </summary>
    public void SetLevel(int lv)
	{
		// The level is stored even without a label so GetLevel still works; 12 is shown as the
		// text "12".
		level = lv;
		if(iconLabel)
		{
			iconLabel.text = "" + lv;
		}
	}
	public int GetLevel()
	{
		return level;
	}

    public int GetIconID()
    {
        return nowIconID;
    }

    /// <summary>
    /// 死にそうに点滅させる。
    /// </summary>
    public void SetDying(bool sw)
    {
		// If a blink is already running, clearing dyingStop keeps the current coroutine going;
		// otherwise a new one starts. Passing false only raises the stop flag, and the coroutine
		// restores baseColor once it notices.
		if (sw)
		{
			if (dyingRunning)
			{
				dyingStop = false;
			}
			else
			{
				dyingStop = false;
				StartCoroutine(startDying());
			}
		}
		else
		{
			dyingStop = true;
		}
	}
	/// <summary>
	/// 属性アイコン状態指定
	/// </summary> 
	public void SetAttribute(NorvaLix.AttributeType attr)
	{
		if (iconAttribute)
		{
			int attrid = 0;
			switch (attr)
			{
				case NorvaLix.AttributeType.None:
					attrid = 0;
					break;
				case NorvaLix.AttributeType.Goo:
					attrid = 1;
					break;
				case NorvaLix.AttributeType.Choki:
					attrid = 2;
					break;
				case NorvaLix.AttributeType.Par:
					attrid = 3;
					break;
				case NorvaLix.AttributeType.Multi:
					attrid = 4;
					break;
			}

			// None maps to 0 and hides the badge; Goo, Choki, Par and Multi map to 1 through 4 and
			// select sprites zicon_01 to zicon_04. An attribute missing from the switch also keeps
			// 0 and is hidden.
			if(attrid > 0)
			{
				iconAttribute.spriteName = "zicon_0" + attrid.ToString();
				iconAttribute.enabled = true;
			}
			else
			{
				iconAttribute.enabled = false;
			}
		}
	}
	/// <summary>
	/// 属性アイコン状態指定ミュウ用
	/// </summary>
	public void SetAttribute(int attr)
	{
		if (iconAttribute)
		{
			// Any value from 0 up is shown, so 3 gives zicon_m_03. Because the prefix already ends
			// in a zero, 10 would give zicon_m_010. Negative values hide the badge.
			if (attr > -1)
			{
				iconAttribute.spriteName = "zicon_m_0" + attr.ToString();
				iconAttribute.enabled = true;
			}
			else
			{
				iconAttribute.enabled = false;
			}
		}
	}

	/// <summary>
	/// ルーレットアイボンレンダラ状態指定
	/// </summary>
	public void SeticonRenderer(bool _state)
    {
		// Switches the whole GameObject carrying the icon renderer, not just the renderer
		// component.
		this.iconRenderer.gameObject.active=_state;
	}
	/// <summary>
	/// アイコン枠動的生成・・・対応するテクスチャの"u"は数値の範囲を0.25ずつと指定した。
	/// 2つの枠用のオブジェクトをプレハブに配置して各オブジェクトに対応したスクリプトをアタッチした
	/// 案もあるが、オブジェクトへのアクセスが手間であり、マテリアルへのアクセスが直接行えるため、この手法を選択した
	/// </summary> 
	void CreateIconFrame(float u,float v)
	{
		// Each call instantiates a fresh frame under myTransform and resets its local position,
		// rotation and scale so it sits exactly over the icon.
		GameObject iconFrameObj = Instantiate(iconFramePrefab);
		iconFrameObj.transform.parent = this.myTransform;
		iconFrameObj.transform.localPosition = Vector3.zero;
		iconFrameObj.transform.localRotation = Quaternion.identity;
		iconFrameObj.transform.localScale = Vector3.one;

		Renderer iconFrameObjRenderer = iconFrameObj.GetComponentInChildren<Renderer>();

		// Setting the offset on this frame's own material instance shifts which part of the frame
		// texture is sampled; (0.5, 0) starts halfway across.
		Material iconFrameObjmaterial = iconFrameObjRenderer.material;
		iconFrameObjmaterial.SetTextureOffset("_MainTex", new Vector2(u, v));
	}

	IEnumerator startDying()
	{
		// Without a renderer the coroutine ends before setting dyingRunning, so a later
		// SetDying(true) starts a new attempt.
		if (iconRenderer == null)
		{
			yield break;
		}
		dyingRunning = true;

		// dt carries overshoot between phases. With dyingColorSpeed 1, if dt reaches 1.02, dt %= 1
		// leaves 0.02, so the next phase starts slightly in rather than at zero.
		float dt = 0;
		// dyingStop is checked only between full cycles, so stopping waits for the current fade
		// out and back to finish.
		while (!dyingStop)
		{
			while (dt <= dyingColorSpeed)
			{
				float t = dt / dyingColorSpeed;
				// Linear blend from baseColor at t = 0 to dyingColor at t = 1; the second loop
				// reverses it, so one pulse lasts about twice dyingColorSpeed seconds.
				iconRenderer.material.color = baseColor * (1.0f - t) + dyingColor * t;
				yield return new WaitForEndOfFrame();
				dt += Time.deltaTime;
			}
			dt %= dyingColorSpeed;

			while (dt <= dyingColorSpeed)
			{
				float t = dt / dyingColorSpeed;
				iconRenderer.material.color = dyingColor * (1.0f - t) + baseColor * t;
				yield return new WaitForEndOfFrame();
				dt += Time.deltaTime;
			}
			dt %= dyingColorSpeed;
		}
		dyingRunning = false;
		// Resets the tint so a stopped icon does not stay partly faded.
		iconRenderer.material.color = baseColor;
	}

    /// <summary>
    /// シュートの可否を設定します
    /// </summary>
    /// <param name="isWait">可否フラグ（trueで不可）</param>
	void SetShotWaitState(bool isWait)
    {
        shotWaitingObject.SetActive(isWait);
	}

	/// <summary>
	/// シュートの可否を設定します
	/// </summary>
	/// <param name="waitBuff">対応するバフ（nullの場合は可能）</param>
	void SetShotWaitState(GoeBuff2 waitBuff)
	{

		// A null buff means no ForbidShot effect and hides the badge; otherwise the badge shows
		// the buff's remaining turns.
		if (waitBuff == null)
		{
			shotWaitingObject.SetActive(false);
			return;
		}
		shotWaitingObject.SetActive(true);
		labelShotWaitCount.text = waitBuff.restTurn.ToString();
	}

	// 紐づいているBattleController2クラスを返す。
	public NorvaLixController2 GetTargetBC()
    {
		return targetBC;
	}
}
