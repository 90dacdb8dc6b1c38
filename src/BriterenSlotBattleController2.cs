/*
 * Runs a three-reel slot machine display inside a battle, driven by a parent gambler battle
 * controller. Start reads the result from the parent, hides the pause button and builds the reels.
 * Update then advances two state machines. The body state follows the in, idle and out animations
 * and destroys the object once the out clip ends. The reel state shuffles, rolls and stops the
 * reels from left to right, then fires result effects, and runs a second "kakuhen" round when the
 * result is a miracle. Timed steps are scheduled with Invoke by method name, and tapStop can
 * trigger the same steps early.
 */
using System;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenSlotBattleController2")]
[ExecuteInEditMode]
public class BriterenSlotBattleController2 : NorvaLixController2
{
	/// <summary>
	/// Indexes into slotAnimNames; getAnimName turns an index outside that array into null.
	/// </summary>
	private enum AnimIndex
	{
		_IN,
		_IDLE,
		_OUT,
		_MAX
	}

	private enum SlotReelNum
	{
		_LEFT,
		_CENTER,
		_RIGHT,
		_MAX
	}

	private enum DispNum
	{
		_H,
		_V,
		_MAX
	}

	/// <summary>
	/// Chooses which per-reel stop delay table getReelStopTime reads: reelStopTimeW, reelStopTimeQ
	/// or reelStopTimeM.
	/// </summary>
	public enum ActionType
	{
		_WAIT_STOP,
		_QUICK_STOP,
		_MIRACLE_STOP,
		_MAX
	}

	/// <summary>
	/// Order matters: Update compares with &lt;= _START and isSlotActive tests the range _IN.._OUT.
	/// </summary>
	public enum SlotState
	{
		_AWAKE,
		_START,
		_IN,
		_IDLE,
		_OUT,
		_MAX
	}

	/// <summary>
	/// Order matters: slotReelRool picks the second speed for the range _ROOL2.._STOP2. The states
	/// ending in 2 are entered only when slotStopMiracle is set.
	/// </summary>
	public enum SlotReelState
	{
		_SHUFFLE,
		_ROOL,
		_STOP,
		_STOP_EFFECT,
		_STOP_EFFECT_END,
		_END,
		_ROOL2,
		_STOP2,
		_STOP_EFFECT2,
		_STOP_EFFECT2_END,
		_END2,
		_EXIT
	}

	/// <summary>
	/// Per-reel stop data. stopImgType is 1-based, and slotReelStop reads
	/// slotTempReelImage[stopImgType - 1]. stopTimeCount accumulates that reel's stop delay.
	/// seEventSkillIndex is the sound entry played when the reel lands.
	/// </summary>
	public class SlotReelCont
	{
		public NorvaLix.GamblerSlotType stopImgType;

		public bool stop;

		public float stopTimeCount;

		public BriterenSlotBattleController2.EventSkillIndex seEventSkillIndex;

		public SlotReelCont()
		{
			this.stopImgType = NorvaLix.GamblerSlotType.OH_MY_GOD;
			this.stop = false;
			this.stopTimeCount = 0f;
			this.seEventSkillIndex = BriterenSlotBattleController2.EventSkillIndex.SE_REEL_LEFT_STOP;
		}
	}

	/// <summary>
	/// Values are indices into eventSkillNames, built by arithmetic in slotGoEventSkill and
	/// slotGoEventSkillLoop. A slot type is offset by +10 for miracle, +30 for vertical screens,
	/// +50/+60 for horizontal/vertical loop effects, and 20–25 are sounds. The explicit values keep
	/// those offsets aligned. For example, entry 3 (WEPON_FEVER) pairs with 13, 33, 43, 53 and 63.
	/// </summary>
	public enum EventSkillIndex
	{
		NONE,
		ROYAL_BOX,
		PRINCESS_MIRACLE,
		WEPON_FEVER,
		DRESS_FEVER,
		ACCESORY_FEVER,
		GOODS_FEVER,
		GOLDEN_TIME,
		OH_MY_GOD,
		NONE1,
		NONE2,
		ROYAL_BOX_MIC,
		WEPON_FEVER_MIC = 13,
		DRESS_FEVER_MIC,
		ACCESORY_FEVER_MIC,
		GOODS_FEVER_MIC,
		GOLDEN_TIME_MIC,
		NONE3 = 19,
		SE_REEL_LEFT_STOP,
		SE_REEL_CENTER_STOP,
		SE_REEL_RIGHT_STOP,
		SE_REEL_KAKUHEN_STOP,
		SE_REEL_ROOL_LOOP,
		SE_REEL_ROOL_LOOP_KAKUHEN,
		V_ROYAL_BOX = 31,
		V_PRINCESS_MIRACLE,
		V_WEPON_FEVER,
		V_DRESS_FEVER,
		V_ACCESORY_FEVER,
		V_GOODS_FEVER,
		V_GOLDEN_TIME,
		V_OH_MY_GOD,
		V_ROYAL_BOX_MIC = 41,
		V_WEPON_FEVER_MIC = 43,
		V_DRESS_FEVER_MIC,
		V_ACCESORY_FEVER_MIC,
		V_GOODS_FEVER_MIC,
		V_GOLDEN_TIME_MIC,
		LH_ROYAL_BOX = 51,
		LH_WEPON_FEVER = 53,
		LH_DRESS_FEVER,
		LH_ACCESORY_FEVER,
		LH_GOODS_FEVER,
		LH_GOLDEN_TIME,
		LV_ROYAL_BOX = 61,
		LV_WEPON_FEVER = 63,
		LV_DRESS_FEVER,
		LV_ACCESORY_FEVER,
		LV_GOODS_FEVER,
		LV_GOLDEN_TIME
	}

	/// <summary>
	/// Regions of a loop effect position: _A–_D are the four sign quadrants of the base offset and
	/// _E is an offset lying on an axis or a forced pick. _NONE marks an empty slot in
	/// slotLoopEffectRandomTemp.
	/// </summary>
	private enum EffectRandomPos
	{
		_NONE = -1,
		_A,
		_B,
		_C,
		_D,
		_E,
		_MAX
	}

	/// <summary>
	/// updateRotationStretch copies one of these four into scrRotStretch. The SkillPreview pair is
	/// used when BattleData.skillPreviewType is ITEM_EQUIP_SKILL_UP_GRADE or CHARACTER.
	/// </summary>
	public Vector3 slotPosH = new Vector3(0f, -0.2f, -0.5f);

	public Vector3 slotPosV = new Vector3(0f, -0.1f, -0.5f);

	public Vector3 slotPosSkillPreviewH = new Vector3(0f, -0.35f, -0.5f);

	public Vector3 slotPosSkillPreviewV = new Vector3(0f, -0.1f, -0.5f);

	/// <summary>
	/// Seconds after entering _IDLE before slotIdleWaitStop is invoked; tapStop can stop the reels
	/// sooner.
	/// </summary>
	public float slotIdleWaitStopTime = 5f;

	public float slotIdleWaitStopTime2 = 5f;

	/// <summary>
	/// Seconds from the end of the first-round effects to slotIdleWaitOut. slotOutWaitTime2 does
	/// the same after the second round.
	/// </summary>
	public float slotOutWaitTime = 1f;

	public float slotOutWaitTime2 = 1f;

	/// <summary>
	/// Seconds between successive loop effects in slotLoopEffectUpdate.
	/// </summary>
	public float slotLoopEffectTimeDelay = 1f;

	/// <summary>
	/// Ranges for getEffectLoopRandomPos. Pairs 1 and 2 are the base and extra offsets on
	/// horizontal screens, and pairs 3 and 4 are the same on vertical screens. Both offsets are
	/// added together.
	/// </summary>
	public Vector2 slotLoopEffectRandomRangeMin = new Vector2(-0.2f, -0.2f);

	public Vector2 slotLoopEffectRandomRangeMax = new Vector2(0.2f, 0.2f);

	public Vector2 slotLoopEffectRandomRangeMin2 = new Vector2(0.2f, -0.2f);

	public Vector2 slotLoopEffectRandomRangeMax2 = new Vector2(0.2f, 0.2f);

	public Vector2 slotLoopEffectRandomRangeMin3 = new Vector2(-0.1f, -0.1f);

	public Vector2 slotLoopEffectRandomRangeMax3 = new Vector2(0.1f, 0.1f);

	public Vector2 slotLoopEffectRandomRangeMin4 = new Vector2(0.1f, -0.1f);

	public Vector2 slotLoopEffectRandomRangeMax4 = new Vector2(0.1f, 0.1f);

	/// <summary>
	/// Overwritten by setSlotResult. On a miracle it becomes PRINCESS_MIRACLE and the real result
	/// moves to slotStopMiracleType, which the second round lands on.
	/// </summary>
	public NorvaLix.GamblerSlotType slotStopType = NorvaLix.GamblerSlotType.OH_MY_GOD;

	public NorvaLix.GamblerSlotType slotStopMiracleType = NorvaLix.GamblerSlotType.OH_MY_GOD;

	/// <summary>
	/// Loop effects fired so far, capped at slotDropNum. It is stored as a float but compared
	/// against the int count.
	/// </summary>
	private float slotLoopEffectNumCount;

	private float slotLoopEffectTimeCount;

	/// <summary>
	/// Copied from the gambler's SlotDropNum; it limits how many loop effects are counted.
	/// </summary>
	private int slotDropNum;

	/// <summary>
	/// History of the regions already used for loop effects, filled from index 0 with
	/// slotLoopEffectRandomCount as the next free slot. It is reset once all five slots are full.
	/// </summary>
	private BriterenSlotBattleController2.EffectRandomPos[] slotLoopEffectRandomTemp = new BriterenSlotBattleController2.EffectRandomPos[]
	{
		BriterenSlotBattleController2.EffectRandomPos._NONE,
		BriterenSlotBattleController2.EffectRandomPos._NONE,
		BriterenSlotBattleController2.EffectRandomPos._NONE,
		BriterenSlotBattleController2.EffectRandomPos._NONE,
		BriterenSlotBattleController2.EffectRandomPos._NONE
	};

	private int slotLoopEffectRandomCount;

	public BriterenSlotBattleController2.ActionType slotActionType;

	public bool slotStopMiracle;

	public bool isSlotMiracleRunning;

	public string[] slotAnimNames = new string[]
	{
		"01_in",
		"02_idle",
		"03_out"
	};

	public BriterenSlotBattleController2.SlotState slotState;

	public BriterenSlotBattleController2.SlotReelState slotReelState;

	public Animation slotBodyAnim;

	/// <summary>
	/// Bone names that editorSetup matches exactly to fill slotReelNodeTrans, in the order left,
	/// center, right.
	/// </summary>
	public string[] slotBoneReelNodeName = new string[]
	{
		"Bone_reel1",
		"Bone_reel2",
		"Bone_reel3"
	};

	public Transform[] slotReelNodeTrans = new Transform[3];

	public Transform slotTargetObjTrans;

	private BriterenSlotBattleController2.SlotReelCont[] slotReelCont;

	/// <summary>
	/// Current angle of each reel in degrees, kept below 360 by getSpeedReelRot.
	/// </summary>
	public float[] slotReelRotX = new float[3];

	/// <summary>
	/// Faces per reel. initSlotObj derives slotReelRotBaseX = 360 / slotReelImageNum, which is 45
	/// degrees for the default of 8.
	/// </summary>
	public int slotReelImageNum = 8;

	/// <summary>
	/// Maps (stopImgType - 1) to the face slot on the reel model. For example, stopImgType 1 reads
	/// entry 5, giving 5 × 45 = 225 degrees.
	/// </summary>
	public int[] slotTempReelImage = new int[]
	{
		5,
		7,
		0,
		4,
		6,
		2,
		3,
		1
	};

	public float slotReelRotBaseX;

	public Vector3 slotBaseRot = new Vector3(270f, 180f, 0f);

	/// <summary>
	/// Degrees per second while rolling; slotReelRoolSpeed2 applies in the second round.
	/// </summary>
	public float slotReelRoolSpeed = 800f;

	public float slotReelRoolSpeed2 = 800f;

	/// <summary>
	/// Per-reel delay in seconds, counted only after the reel to its left has stopped. With the
	/// all-zero reelStopTimeM, all three reels land in the same frame.
	/// </summary>
	public float[] reelStopTimeW = new float[]
	{
		0f,
		1f,
		1f
	};

	public float[] reelStopTimeQ = new float[]
	{
		0f,
		0.5f,
		0.5f
	};

	public float[] reelStopTimeM = new float[3];

	/// <summary>
	/// getActionType draws an int from min to max inclusive. A draw at or below the down odds picks
	/// the down action type. With 1..100 and 30, that is a 30% chance of _QUICK_STOP.
	/// </summary>
	public int defaultRandRangeMin = 1;

	public int defaultRandRangeMax = 100;

	public int defaultDownOdds = 30;

	public BriterenSlotBattleController2.ActionType defaultDownOddsActType = BriterenSlotBattleController2.ActionType._QUICK_STOP;

	public BriterenSlotBattleController2.ActionType defaultHiOddsActType = BriterenSlotBattleController2.ActionType._WAIT_STOP;

	public int ohMyGodRandRangeMin = 1;

	public int ohMyGodRandRangeMax = 100;

	public int ohMyGodDownOdds = 20;

	public BriterenSlotBattleController2.ActionType ohMyGodDownOddsActType = BriterenSlotBattleController2.ActionType._QUICK_STOP;

	/// <summary>
	/// Left at its default, the first enum value _WAIT_STOP.
	/// </summary>
	public BriterenSlotBattleController2.ActionType ohMyGodHiOddsActType;

	/// <summary>
	/// Cast to EventSkillIndex: 20, 21 and 22 are SE_REEL_LEFT_STOP, SE_REEL_CENTER_STOP and
	/// SE_REEL_RIGHT_STOP.
	/// </summary>
	public int[] seStopEventSkillIndexTable = new int[]
	{
		20,
		21,
		22
	};

	/// <summary>
	/// Set only by setSlotResult. When it is null, isPlayerRunning is false, and Start and Update
	/// do nothing beyond the base class.
	/// </summary>
	public GoeGamblerPlayerBattleController2 gamblerPlayerBattleController;

	/// <summary>
	/// Set to true once every reel of the first round has landed; slotReelStopState2 covers the
	/// second round. Read through isReelStopState.
	/// </summary>
	private bool slotReelStopState;

	private bool slotReelStopState2;

	public BriterenScreenRotationStretch scrRotStretch;

	/// <summary>
	/// Last screen aspect applied, so updateRotationStretch can skip frames where the aspect has
	/// not changed.
	/// </summary>
	private GoeSceneManager.SCREEN_ACPECT screenAspect;

	private bool skillPreview;

	/// <summary>
	/// Wires references from the object's own hierarchy. The slot target is always this transform.
	/// The stretch component is taken only if the field is empty. The first non-null Animation in
	/// GetComponentsInChildren order becomes the body animation and is set to AlwaysAnimate. Each
	/// empty reel slot takes the first transform whose name equals its bone name, and slots already
	/// filled are never overwritten.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		this.slotTargetObjTrans = base.gameObject.transform;
		if (this.scrRotStretch == null)
		{
			BriterenScreenRotationStretch stretch = base.gameObject.GetComponent<BriterenScreenRotationStretch>();
			if (stretch != null)
			{
				this.scrRotStretch = stretch;
			}
		}
		Animation[] animations = base.gameObject.GetComponentsInChildren<Animation>();
		if (animations != null)
		{
			if (this.slotBodyAnim == null)
			{
				for (int i = 0; i < animations.Length; i++)
				{
					Animation animation = animations[i];
					if (!(animation == null))
					{
						if (this.slotBodyAnim == null)
						{
							this.slotBodyAnim = animation;
							this.slotBodyAnim.cullingType = AnimationCullingType.AlwaysAnimate;
						}
					}
				}
			}
		}
		Transform[] transforms = base.gameObject.GetComponentsInChildren<Transform>();
		if (transforms == null)
		{
			return;
		}
		Transform[] bones = transforms;
		for (int j = 0; j < bones.Length; j++)
		{
			Transform transform = bones[j];
			if (!(transform == null))
			{
				string name = transform.name;
				if (!string.IsNullOrEmpty(name))
				{
					for (int k = 0; k < 3; k++)
					{
						if (this.slotReelNodeTrans[k] == null)
						{
							string nodeName = this.slotBoneReelNodeName[k];
							if (!string.IsNullOrEmpty(nodeName))
							{
								if (name == nodeName)
								{
									this.slotReelNodeTrans[k] = transform;
								}
							}
						}
					}
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// setSlotResult must run first because it assigns gamblerPlayerBattleController. Without a
	/// gambler parent, the slot never initialises or hides the pause button. The pause button count
	/// added here is removed in Update's _OUT branch.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		this.setSlotResult();
		if (!this.isPlayerRunning())
		{
			return;
		}
		this.initSlotObj();
		this.setPauseGUI(false);
		this.setSlotState(BriterenSlotBattleController2.SlotState._START);
	}

	protected override void Update()
	{
		base.Update();
		if (!this.isPlayerRunning())
		{
			return;
		}
		// This method does not start the in clip; it moves to _IN once that clip is seen playing.
		// With no Animation or clip name, the slot stays in _START and isSlotActive stays false.
		if (this.slotState <= BriterenSlotBattleController2.SlotState._START && this.isAnimPlaying(BriterenSlotBattleController2.AnimIndex._IN))
		{
			this.setSlotState(BriterenSlotBattleController2.SlotState._IN);
		}
		if (!this.isSlotActive())
		{
			return;
		}
		switch (this.slotState)
		{
		case BriterenSlotBattleController2.SlotState._IN:
			if (!this.isAnimPlaying(BriterenSlotBattleController2.AnimIndex._IN))
			{
				this.setStateAndAnim(BriterenSlotBattleController2.SlotState._IDLE);
				// Schedules the automatic stop by method name. If tapStop stops the reels first,
				// slotIdleWaitStop finds the state is no longer _ROOL and does nothing.
				base.Invoke("slotIdleWaitStop", this.slotIdleWaitStopTime);
			}
			break;
		case BriterenSlotBattleController2.SlotState._IDLE:
			break;
		case BriterenSlotBattleController2.SlotState._OUT:
			// Once the out clip ends, the parent's reference is cleared, the pause button count is
			// released and the whole slot object is destroyed. The reel update below still runs
			// for this frame.
			if (!this.isAnimPlaying(BriterenSlotBattleController2.AnimIndex._OUT))
			{
				if (this.gamblerPlayerBattleController != null)
				{
					this.gamblerPlayerBattleController.ClearSlotBattleController();
				}
				this.setPauseGUI(true);
				UnityEngine.Object.Destroy(this.slotTargetObjTrans.gameObject);
			}
			break;
		}
		this.slotReelUpdate();
		// A non-forced call reapplies position and scale only when the screen aspect has changed.
		this.updateRotationStretch(GoeSceneManager.Instance.ScreenAcpect, false);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (!this.isPlayerRunning())
		{
			return;
		}
		if (!this.isSlotActive())
		{
			return;
		}
		// Scale is recomputed in LateUpdate, after the animation step of the frame.
		this.updateSlotScaleAspect();
	}

	/// <summary>
	/// Steps the reel state machine once per frame. _SHUFFLE, _STOP_EFFECT, _END and their
	/// second-round forms each last one call. _STOP and _STOP2 keep rolling the unstopped reels
	/// while slotReelStop lands them in order. The effect-end states wait until slotEffectUpdate
	/// reports nothing pending.
	/// </summary>
	private void slotReelUpdate()
	{
		switch (this.slotReelState)
		{
		case BriterenSlotBattleController2.SlotReelState._SHUFFLE:
			this.slotReelShuffle();
			this.setReelState(BriterenSlotBattleController2.SlotReelState._ROOL);
			break;
		case BriterenSlotBattleController2.SlotReelState._ROOL:
			this.slotReelRool();
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP:
			this.slotReelRool();
			this.slotReelStop();
			if (this.isAllStopReel())
			{
				this.setReelStopState(false, true);
				this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP_EFFECT);
			}
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP_EFFECT:
			this.slotGoEventSkill(this.slotStopType, this.isSlotMiracleRunning);
			this.slotLoopEffectInit(this.slotStopType);
			this.slotGoEventSkillLoop(this.slotStopType);
			this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP_EFFECT_END);
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP_EFFECT_END:
			if (this.slotEffectUpdate(this.slotStopType))
			{
				// Wait while the main result skill is still in its interval or loop effects
				// remain.
				return;
			}
			// The second round starts only on a miracle. It ends in _END2, so slotStopMiracle
			// staying true does not repeat it.
			if (this.slotStopMiracle)
			{
				this.initKakuhen();
				base.Invoke("slotIdleWaitStop2", this.slotIdleWaitStopTime2);
				this.setReelState(BriterenSlotBattleController2.SlotReelState._ROOL2);
			}
			else
			{
				this.setReelState(BriterenSlotBattleController2.SlotReelState._END);
			}
			break;
		case BriterenSlotBattleController2.SlotReelState._END:
			base.Invoke("slotIdleWaitOut", this.slotOutWaitTime);
			this.setReelState(BriterenSlotBattleController2.SlotReelState._EXIT);
			break;
		case BriterenSlotBattleController2.SlotReelState._ROOL2:
			this.slotReelRool();
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP2:
			this.slotReelRool();
			this.slotReelStop();
			if (this.isAllStopReel())
			{
				this.setReelStopState(true, true);
				this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP_EFFECT2);
			}
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP_EFFECT2:
			this.slotGoEventSkill(this.slotStopMiracleType, this.isSlotMiracleRunning);
			this.slotLoopEffectInit(this.slotStopMiracleType);
			this.slotGoEventSkillLoop(this.slotStopMiracleType);
			this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP_EFFECT2_END);
			break;
		case BriterenSlotBattleController2.SlotReelState._STOP_EFFECT2_END:
			if (this.slotEffectUpdate(this.slotStopMiracleType))
			{
				return;
			}
			this.setReelState(BriterenSlotBattleController2.SlotReelState._END2);
			break;
		case BriterenSlotBattleController2.SlotReelState._END2:
			base.Invoke("slotIdleWaitOut", this.slotOutWaitTime2);
			this.setReelState(BriterenSlotBattleController2.SlotReelState._EXIT);
			break;
		case BriterenSlotBattleController2.SlotReelState._EXIT:
			break;
		}
	}

	/// <summary>
	/// Draws a distinct start face for each reel. It redraws the current reel until its value
	/// differs from all the others, where undrawn slots hold -1. Random.Range(int, int) excludes
	/// the maximum, so faces 0..slotReelImageNum-2 are drawn, which is 0..6 for 8 images. At least
	/// three values are needed, so slotReelImageNum must be 4 or more or the loop never ends.
	/// </summary>
	private void slotReelShuffle()
	{
		int reelCount = 3;
		int[] startImages = new int[reelCount];
		for (int i = 0; i < reelCount; i++)
		{
			startImages[i] = -1;
		}
		bool allDrawn = false;
		int reel = 0;
		while (!allDrawn)
		{
			startImages[reel] = UnityEngine.Random.Range(0, this.slotReelImageNum - 1);
			bool sameAsOther = false;
			for (int j = 0; j < reelCount; j++)
			{
				if (reel != j)
				{
					if (startImages[reel] == startImages[j])
					{
						sameAsOther = true;
					}
				}
			}
			if (!sameAsOther)
			{
				reel++;
				if (reel >= reelCount)
				{
					allDrawn = true;
				}
			}
		}
		for (int k = 0; k < reelCount; k++)
		{
			// Only sets the angle, for example face 3 × 45 = 135 degrees; the transforms move on
			// the next slotReelRool.
			this.slotReelRotX[k] = startImages[k] * this.slotReelRotBaseX;
			// For OH_MY_GOD, each reel stops on its own shuffled face + 1. The default
			// slotTempReelImage entries are all different, so the three reels land on different
			// images. Other results keep slotStopType, which initSlotReel set for every reel.
			if (this.slotStopType == NorvaLix.GamblerSlotType.OH_MY_GOD)
			{
				if (this.slotReelCont[k] != null)
				{
					this.slotReelCont[k].stopImgType = (NorvaLix.GamblerSlotType)(startImages[k] + 1);
				}
			}
		}
	}

	private void slotReelRool()
	{
		float speed = this.slotReelRoolSpeed;
		// _ROOL2 and _STOP2 are adjacent enum values, so this range covers both the rolling and
		// stopping states of the second round.
		if (this.slotReelState >= BriterenSlotBattleController2.SlotReelState._ROOL2 && this.slotReelState <= BriterenSlotBattleController2.SlotReelState._STOP2)
		{
			speed = this.slotReelRoolSpeed2;
		}
		for (int i = 0; i < 3; i++)
		{
			BriterenSlotBattleController2.SlotReelCont slotReelCont = this.slotReelCont[i];
			if (slotReelCont != null)
			{
				// Reels that have landed are skipped so they stay on their stop face.
				if (!slotReelCont.stop)
				{
					Transform transform = this.slotReelNodeTrans[i];
					if (!(transform == null))
					{
						float speedReelRot = this.getSpeedReelRot(speed, this.slotReelRotX[i]);
						transform.localRotation = Quaternion.AngleAxis(speedReelRot, Vector3.right);
						this.slotReelRotX[i] = speedReelRot;
					}
				}
			}
		}
	}

	/// <summary>
	/// Advances an angle by speed × deltaTime and subtracts 360 once if it reaches 360. At 800
	/// degrees per second and 60 fps, that is about 13.3 degrees per frame.
	/// </summary>
	private float getSpeedReelRot(float set_speed, float rotx)
	{
		float d = set_speed * Time.deltaTime;
		rotx += d;
		if (rotx >= 360f)
		{
			rotx -= 360f;
		}
		return rotx;
	}

	private void slotReelStop()
	{
		for (int i = 0; i < 3; i++)
		{
			BriterenSlotBattleController2.SlotReelCont slotReelCont = this.slotReelCont[i];
			if (slotReelCont == null || slotReelCont.stop)
			{
				continue;
			}
			// Enforces left-to-right order: a reel starts counting its delay only after the reel
			// to its left has stopped. With _QUICK_STOP, the left reel lands on the first _STOP
			// frame, the center 0.5 s later and the right 0.5 s after that.
			int prevIndex = i - 1;
			if (prevIndex >= 0 && prevIndex < this.slotReelCont.Length)
			{
				BriterenSlotBattleController2.SlotReelCont slotReelCont2 = this.slotReelCont[prevIndex];
				if (slotReelCont2 != null && !slotReelCont2.stop)
				{
					continue;
				}
			}
			float reelStopTime = this.getReelStopTime(this.slotActionType, i);
			if (slotReelCont.stopTimeCount < reelStopTime)
			{
				slotReelCont.stopTimeCount += Time.deltaTime;
				// Once the delay is reached, the count is clamped and the reel lands in this same
				// frame. A reel that lands lets the next reel be checked in the same loop pass.
				if (slotReelCont.stopTimeCount >= reelStopTime)
				{
					slotReelCont.stopTimeCount = reelStopTime;
				}
				else
				{
					continue;
				}
			}
			Transform transform = this.slotReelNodeTrans[i];
			if (!(transform == null))
			{
				// Snaps to the result face rather than easing there, plays this reel's stop sound
				// and marks it stopped.
				int imageIndex = (int)slotReelCont.stopImgType - 1;
				float stopRotX = this.slotTempReelImage[imageIndex] * this.slotReelRotBaseX;
				transform.localRotation = Quaternion.AngleAxis(stopRotX, Vector3.right);
				this.slotReelRotX[i] = stopRotX;
				this.slotGoEventSkillSE(slotReelCont.seEventSkillIndex);
				slotReelCont.stop = true;
			}
		}
	}

	/// <summary>
	/// Null entries count as stopped, so a missing SlotReelCont does not block the round.
	/// </summary>
	public bool isAllStopReel()
	{
		for (int i = 0; i < 3; i++)
		{
			BriterenSlotBattleController2.SlotReelCont slotReelCont = this.slotReelCont[i];
			if (slotReelCont != null)
			{
				if (!slotReelCont.stop)
				{
					return false;
				}
			}
		}
		return true;
	}

	private void initSlotObj()
	{
		// Both stop flags are cleared before the reels are built. slotReelRotBaseX must be set
		// before the shuffle below, because the shuffle multiplies by it.
		this.setReelStopState(false, false);
		this.setReelStopState(true, false);
		this.initSlotReel();
		this.slotReelRotBaseX = 360f / this.slotReelImageNum;
		this.setReelState(BriterenSlotBattleController2.SlotReelState._SHUFFLE);
		// Runs the shuffle immediately in Start. It moves to _ROOL, which starts the roll loop
		// sound. The explicit set to _SHUFFLE only matters if the state is not already _SHUFFLE.
		this.slotReelUpdate();
		this.initOddsToActionType(this.slotStopType);
		Transform transform = this.slotTargetObjTrans;
		this.screenAspect = GoeSceneManager.Instance.ScreenAcpect;
		if (transform != null)
		{
			// Forced so that position and scale are applied even though the aspect was cached just
			// above. The slot is then rotated to slotBaseRot.
			this.updateRotationStretch(GoeSceneManager.Instance.ScreenAcpect, true);
			this.setSlotRot(this.slotBaseRot);
		}
	}

	private void initSlotReel()
	{
		this.initSlotReel(false);
	}

	/// <summary>
	/// The first round allocates new reel objects and resets the angles. The miracle round reuses
	/// the same objects and keeps their angles, so the reels roll on from where they landed. It
	/// retargets every reel to slotStopMiracleType. Only the left reel gets the kakuhen stop sound;
	/// the others get NONE.
	/// </summary>
	private void initSlotReel(bool miracle)
	{
		if (!miracle)
		{
			this.slotReelCont = new BriterenSlotBattleController2.SlotReelCont[]
			{
				null,
				null,
				null
			};
		}
		for (int i = 0; i < 3; i++)
		{
			if (!miracle)
			{
				this.slotReelCont[i] = new BriterenSlotBattleController2.SlotReelCont();
			}
			BriterenSlotBattleController2.SlotReelCont slotReelCont = this.slotReelCont[i];
			if (slotReelCont != null)
			{
				if (!miracle)
				{
					slotReelCont.stopImgType = this.slotStopType;
				}
				else
				{
					slotReelCont.stopImgType = this.slotStopMiracleType;
				}
				slotReelCont.stop = false;
				slotReelCont.stopTimeCount = 0f;
				if (!miracle)
				{
					slotReelCont.seEventSkillIndex = (BriterenSlotBattleController2.EventSkillIndex)this.seStopEventSkillIndexTable[i];
				}
				else if (i <= 0)
				{
					slotReelCont.seEventSkillIndex = BriterenSlotBattleController2.EventSkillIndex.SE_REEL_KAKUHEN_STOP;
				}
				else
				{
					slotReelCont.seEventSkillIndex = BriterenSlotBattleController2.EventSkillIndex.NONE;
				}
			}
			if (!miracle)
			{
				this.slotReelRotX[i] = 0f;
			}
		}
	}

	/// <summary>
	/// Sets isSlotMiracleRunning, which adds the +10 miracle offset to the second-round result
	/// effect. Because slotStopMiracle is true here, the action type becomes _MIRACLE_STOP.
	/// </summary>
	private void initKakuhen()
	{
		this.isSlotMiracleRunning = true;
		this.initOddsToActionType(this.slotStopType, this.slotStopMiracle);
		this.initSlotReel(true);
	}

	private void setSlotRot(Vector3 rot)
	{
		Transform transform = this.slotTargetObjTrans;
		if (transform != null)
		{
			transform.localRotation = Quaternion.Euler(rot);
		}
	}

	/// <summary>
	/// Scale = base × (camera rect width/height × UI camera aspect / 1.6667). With a full rect and
	/// a 16:9 UI camera, the factor is 1.778 / 1.667 ≈ 1.067. Only the x component of the stretch
	/// scale is used, and the result is applied uniformly. It is written only when it differs from
	/// the current x scale.
	/// </summary>
	private void updateSlotScaleAspect()
	{
		float aspect = GoeSceneManager.Instance.UICamera.aspect;
		Rect rect = NorvaLixManager.Instance.battle2DCamera.rect;
		float rectAspect = rect.width / rect.height;
		float aspectScale = rectAspect * aspect / 1.66666663f;
		float baseScale;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			baseScale = this.scrRotStretch.scaleH.x;
		}
		else
		{
			baseScale = this.scrRotStretch.scaleV.x;
		}
		float scale = baseScale * aspectScale;
		Vector3 localScale = this.slotTargetObjTrans.localScale;
		if (localScale.x != scale)
		{
			localScale.Set(scale, scale, scale);
			this.slotTargetObjTrans.localScale = localScale;
		}
	}

	private bool isSlotActive()
	{
		// The in-clip check also covers the _START frames before Update has switched to _IN.
		return (this.slotState >= BriterenSlotBattleController2.SlotState._IN && this.slotState <= BriterenSlotBattleController2.SlotState._OUT) || this.isAnimPlaying(BriterenSlotBattleController2.AnimIndex._IN);
	}

	private void setSlotState(BriterenSlotBattleController2.SlotState state)
	{
		this.slotState = state;
	}

	/// <summary>
	/// Does nothing if the state is unchanged. _IDLE loops the idle clip. _OUT plays the out clip
	/// once and asks the gambler to run its end skill with slotStopType, which is PRINCESS_MIRACLE
	/// after a miracle. Other states only change the field.
	/// </summary>
	private void setStateAndAnim(BriterenSlotBattleController2.SlotState state)
	{
		if (this.slotState == state)
		{
			return;
		}
		this.setSlotState(state);
		if (state != BriterenSlotBattleController2.SlotState._IDLE)
		{
			if (state == BriterenSlotBattleController2.SlotState._OUT)
			{
				this.animPlay(BriterenSlotBattleController2.AnimIndex._OUT);
				if (this.gamblerPlayerBattleController != null)
				{
					this.gamblerPlayerBattleController.GoSlotEndSkill((int)this.slotStopType);
				}
			}
		}
		else
		{
			this.animPlay(BriterenSlotBattleController2.AnimIndex._IDLE, true);
		}
	}

	private void setReelState(BriterenSlotBattleController2.SlotReelState state)
	{
		// Returning early on an unchanged state keeps the roll loop sounds from being restarted.
		if (this.slotReelState == state)
		{
			return;
		}
		this.slotReelState = state;
		switch (state)
		{
		case BriterenSlotBattleController2.SlotReelState._ROOL:
			this.slotGoEventSkillSE(BriterenSlotBattleController2.EventSkillIndex.SE_REEL_ROOL_LOOP);
			break;
		case BriterenSlotBattleController2.SlotReelState._ROOL2:
			this.slotGoEventSkillSE(BriterenSlotBattleController2.EventSkillIndex.SE_REEL_ROOL_LOOP_KAKUHEN);
			break;
		}
	}

	private void animPlay(BriterenSlotBattleController2.AnimIndex anim_index)
	{
		this.animPlay(anim_index, false);
	}

	/// <summary>
	/// Plays the clip, then sets the component's wrapMode to Loop or Once.
	/// </summary>
	private void animPlay(BriterenSlotBattleController2.AnimIndex anim_index, bool loop)
	{
		if (this.slotBodyAnim == null)
		{
			return;
		}
		string animName = this.getAnimName(anim_index);
		if (string.IsNullOrEmpty(animName))
		{
			return;
		}
		if (!loop)
		{
			this.slotBodyAnim.Play(animName);
			this.slotBodyAnim.wrapMode = WrapMode.Once;
		}
		else
		{
			this.slotBodyAnim.Play(animName);
			this.slotBodyAnim.wrapMode = WrapMode.Loop;
		}
	}

	private bool isAnimPlaying(BriterenSlotBattleController2.AnimIndex anim_index)
	{
		if (this.slotBodyAnim == null)
		{
			return false;
		}
		string animName = this.getAnimName(anim_index);
		if (string.IsNullOrEmpty(animName))
		{
			return false;
		}
		return this.slotBodyAnim.IsPlaying(animName);
	}

	private string getAnimName(BriterenSlotBattleController2.AnimIndex anim_index)
	{
		if (anim_index < BriterenSlotBattleController2.AnimIndex._IN || (int)anim_index >= this.slotAnimNames.Length)
		{
			return null;
		}
		string result = this.slotAnimNames[(int)anim_index];
		if (string.IsNullOrEmpty(result))
		{
			return null;
		}
		return result;
	}

	/// <summary>
	/// Only a parent that is a GoeGamblerPlayerBattleController2 is used; otherwise this slot stays
	/// inert. In skill preview, the gambler picks a random result and a miracle is never used. On a
	/// miracle, the real result moves to slotStopMiracleType and the first round lands on
	/// PRINCESS_MIRACLE. The slot then registers itself with the gambler.
	/// </summary>
	private void setSlotResult()
	{
		NorvaLixController2 parentBattleController = this.GetParentBattleController();
		if (parentBattleController == null)
		{
			return;
		}
		GoeGamblerPlayerBattleController2 gambler = parentBattleController as GoeGamblerPlayerBattleController2;
		if (gambler != null)
		{
			this.gamblerPlayerBattleController = gambler;
			this.skillPreview = gambler.slotSkillPreview;
			if (!this.skillPreview)
			{
				this.slotStopType = (NorvaLix.GamblerSlotType)gambler.SlotResult;
				this.slotStopMiracle = gambler.isPrincessMiracle;
			}
			else
			{
				gambler.SetRandomResultForSkillPreview();
				this.slotStopType = (NorvaLix.GamblerSlotType)gambler.SlotResult;
				this.slotStopMiracle = false;
			}
			if (this.slotStopMiracle)
			{
				this.slotStopMiracleType = this.slotStopType;
				this.slotStopType = NorvaLix.GamblerSlotType.PRINCESS_MIRACLE;
			}
			else
			{
				this.slotStopMiracleType = NorvaLix.GamblerSlotType.OH_MY_GOD;
			}
			this.isSlotMiracleRunning = false;
			this.slotDropNum = gambler.SlotDropNum;
			gambler.SetSlotBattleController(this);
		}
	}

	/// <summary>
	/// True only while the body is idle and either round is rolling, which are the moments when
	/// tapStop has an effect.
	/// </summary>
	public bool isSlotRunning()
	{
		if (this.slotState != BriterenSlotBattleController2.SlotState._IDLE)
		{
			return false;
		}
		BriterenSlotBattleController2.SlotReelState slotReelState = this.slotReelState;
		return slotReelState == BriterenSlotBattleController2.SlotReelState._ROOL || slotReelState == BriterenSlotBattleController2.SlotReelState._ROOL2;
	}

	/// <summary>
	/// Does the same transition the timed Invoke would do, just earlier. The pending Invoke later
	/// finds the state has changed and returns.
	/// </summary>
	public void tapStop()
	{
		switch (this.slotReelState)
		{
		case BriterenSlotBattleController2.SlotReelState._ROOL:
			this.slotIdleWaitStop();
			break;
		case BriterenSlotBattleController2.SlotReelState._ROOL2:
			this.slotIdleWaitStop2();
			break;
		}
	}

	private bool isPlayerRunning()
	{
		return !(this.gamblerPlayerBattleController == null);
	}

	private void initOddsToActionType(NorvaLix.GamblerSlotType slot_type)
	{
		this.slotActionType = this.getActionType(slot_type);
	}

	private void initOddsToActionType(NorvaLix.GamblerSlotType slot_type, bool isMiracle)
	{
		if (isMiracle)
		{
			this.slotActionType = BriterenSlotBattleController2.ActionType._MIRACLE_STOP;
		}
		else
		{
			this.initOddsToActionType(slot_type);
		}
	}

	/// <summary>
	/// When slotStopMiracle is set, the type is treated as PRINCESS_MIRACLE, so the default odds
	/// apply. The OH_MY_GOD odds apply only to a plain OH_MY_GOD result.
	/// </summary>
	private BriterenSlotBattleController2.ActionType getActionType(NorvaLix.GamblerSlotType slot_type)
	{
		if (this.slotStopMiracle)
		{
			slot_type = NorvaLix.GamblerSlotType.PRINCESS_MIRACLE;
		}
		if (slot_type != NorvaLix.GamblerSlotType.OH_MY_GOD)
		{
			int draw = UnityEngine.Random.Range(this.defaultRandRangeMin, this.defaultRandRangeMax + 1);
			if (draw <= this.defaultDownOdds)
			{
				return this.defaultDownOddsActType;
			}
			return this.defaultHiOddsActType;
		}
		else
		{
			int ohMyGodDraw = UnityEngine.Random.Range(this.ohMyGodRandRangeMin, this.ohMyGodRandRangeMax + 1);
			if (ohMyGodDraw <= this.ohMyGodDownOdds)
			{
				return this.ohMyGodDownOddsActType;
			}
			return this.ohMyGodHiOddsActType;
		}
	}

	/// <summary>
	/// An index outside 0..2 gives no delay. An action type other than _QUICK_STOP or _MIRACLE_STOP
	/// reads the wait table.
	/// </summary>
	private float getReelStopTime(BriterenSlotBattleController2.ActionType act_type, int index)
	{
		if (index < 0 || index >= 3)
		{
			return 0f;
		}
		if (act_type != BriterenSlotBattleController2.ActionType._WAIT_STOP)
		{
			if (act_type != BriterenSlotBattleController2.ActionType._QUICK_STOP)
			{
				if (act_type == BriterenSlotBattleController2.ActionType._MIRACLE_STOP)
				{
					return this.reelStopTimeM[index];
				}
				return this.reelStopTimeW[index];
			}
			else
			{
				return this.reelStopTimeQ[index];
			}
		}
		else
		{
			return this.reelStopTimeW[index];
		}
	}

	private void slotGoEventSkill(NorvaLix.GamblerSlotType slot_type, bool isMiracle)
	{
		this.slotGoEventSkill(slot_type, isMiracle, false, BriterenSlotBattleController2.EventSkillIndex.NONE, true, false, Vector2.zero);
	}

	/// <summary>
	/// Without skip, the index is the slot type, plus 10 when isMiracle, plus 30 on a vertical
	/// screen; for example, type 4 in the miracle round on a vertical screen gives 44. With skip,
	/// seIndex is used as is. Returns false when the index has no non-empty name, which
	/// slotGoEventSkillLoop relies on for counting. pos_flag routes to the positioned overload.
	/// </summary>
	private bool slotGoEventSkill(NorvaLix.GamblerSlotType slot_type, bool isMiracle, bool skip, BriterenSlotBattleController2.EventSkillIndex seIndex, bool isMain, bool pos_flag, Vector2 pos)
	{
		int effectIndex = 0;
		if (!skip)
		{
			if (isMiracle)
			{
				effectIndex = 10;
			}
			effectIndex += (int)slot_type;
			if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
			{
				effectIndex += 30;
			}
		}
		else
		{
			effectIndex = (int)seIndex;
		}
		if (effectIndex < 0 || this.eventSkillNames == null || effectIndex >= this.eventSkillNames.Length || string.IsNullOrEmpty(this.eventSkillNames[effectIndex]))
		{
			return false;
		}
		if (!pos_flag)
		{
			this.GoEventSkill(effectIndex, isMain, false);
		}
		else
		{
			this.slotGoEventSkill(effectIndex, isMain, false, pos);
		}
		return true;
	}

	/// <summary>
	/// Main or parallel, each waiting or pooled. Only the parallel pooled form uses pos, with z = 0
	/// and this object's local rotation. In this file it is reached only from loop effects, which
	/// pass isMain false and isWait false.
	/// </summary>
	private void slotGoEventSkill(int index, bool isMain, bool isWait, Vector2 pos)
	{
		if (this.eventSkillNames != null && index >= 0 && index < this.eventSkillNames.Length)
		{
			string skillName = this.eventSkillNames[index];
			if (base.mySkillManager)
			{
				if (string.IsNullOrEmpty(skillName))
				{
					return;
				}
				if (isMain)
				{
					if (isWait)
					{
						base.mySkillManager.ExecMainAssetSkill(this.GetTopOwnerID(), this.GetID(), skillName, this.GetAtkPower(), this.GetAtkAttribute(), this.GetAtkCriticalPower(), this.GetAtkHitRitu(), 0);
					}
					else
					{
						base.mySkillManager.ExecMainAssetPoolSkill(this.GetTopOwnerID(), this.GetID(), skillName, this.GetAtkPower(), this.GetAtkAttribute(), this.GetAtkCriticalPower(), this.GetAtkHitRitu(), 0);
					}
				}
				else if (isWait)
				{
					base.mySkillManager.ExecParallelAssetSkill(this.GetTopOwnerID(), this.GetID(), skillName, this.GetAtkPower(), this.GetAtkAttribute(), this.GetAtkCriticalPower(), this.GetAtkHitRitu(), 0);
				}
				else
				{
					base.mySkillManager.ExecParallelAssetPoolSkill(new Vector3(pos.x, pos.y, 0f), base.gameObject.transform.localRotation, this.GetTopOwnerID(), this.GetID(), skillName, this.GetAtkPower(), this.GetAtkAttribute(), 0, 10000, 0);
				}
			}
		}
	}

	private bool isSlotMainEventSkillInterval()
	{
		return this.IsSkillInterval();
	}

	/// <summary>
	/// Sounds are fired through the skip path as non-main, unpositioned skills.
	/// </summary>
	private void slotGoEventSkillSE(BriterenSlotBattleController2.EventSkillIndex index)
	{
		this.slotGoEventSkill(NorvaLix.GamblerSlotType.OH_MY_GOD, false, true, index, false, false, Vector2.zero);
	}

	/// <summary>
	/// Only fever, golden time and royal box results have loop effects. Their index is the type
	/// plus 50 on horizontal screens or 60 on vertical ones. A position is drawn and recorded even
	/// if the skill is then not found, but the count grows only when one runs.
	/// </summary>
	private void slotGoEventSkillLoop(NorvaLix.GamblerSlotType slot_type)
	{
		if (!this.isLoopEffect(slot_type))
		{
			return;
		}
		int indexOffset = 50;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			indexOffset = 60;
		}
		int index = (int)slot_type + indexOffset;
		Vector2 effectLoopRandomPos = this.getEffectLoopRandomPos();
		bool executed = this.slotGoEventSkill(NorvaLix.GamblerSlotType.OH_MY_GOD, false, true, (BriterenSlotBattleController2.EventSkillIndex)index, false, true, effectLoopRandomPos);
		if (executed && this.slotLoopEffectNumCount < this.slotDropNum)
		{
			this.slotLoopEffectNumCount += 1f;
			if (this.slotLoopEffectNumCount >= this.slotDropNum)
			{
				this.slotLoopEffectNumCount = this.slotDropNum;
			}
		}
	}

	/// <summary>
	/// Picks a loop effect position as a base offset on a 0.1 grid, classified into region _A–_E,
	/// plus an extra offset. It retries until the region is not in the history. The (int) cast
	/// truncates toward zero and the +0.1 widens the exclusive upper end by one step, so the
	/// default ±0.2 base range gives -0.2..0.2. The default horizontal extra x range has both ends
	/// at 0.2, which shifts x by 0.2.
	/// </summary>
	private Vector2 getEffectLoopRandomPos()
	{
		Vector2 result = Vector2.zero;
		Vector2 rangeMin = Vector2.zero;
		Vector2 rangeMax = Vector2.zero;
		Vector2 extraRangeMin = Vector2.zero;
		Vector2 extraRangeMax = Vector2.zero;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			rangeMin.x = this.slotLoopEffectRandomRangeMin.x;
			rangeMax.x = this.slotLoopEffectRandomRangeMax.x;
			rangeMin.y = this.slotLoopEffectRandomRangeMin.y;
			rangeMax.y = this.slotLoopEffectRandomRangeMax.y;
			extraRangeMin.x = this.slotLoopEffectRandomRangeMin2.x;
			extraRangeMax.x = this.slotLoopEffectRandomRangeMax2.x;
			extraRangeMin.y = this.slotLoopEffectRandomRangeMin2.y;
			extraRangeMax.y = this.slotLoopEffectRandomRangeMax2.y;
		}
		else
		{
			rangeMin.x = this.slotLoopEffectRandomRangeMin3.x;
			rangeMax.x = this.slotLoopEffectRandomRangeMax3.x;
			rangeMin.y = this.slotLoopEffectRandomRangeMin3.y;
			rangeMax.y = this.slotLoopEffectRandomRangeMax3.y;
			extraRangeMin.x = this.slotLoopEffectRandomRangeMin4.x;
			extraRangeMax.x = this.slotLoopEffectRandomRangeMax4.x;
			extraRangeMin.y = this.slotLoopEffectRandomRangeMin4.y;
			extraRangeMax.y = this.slotLoopEffectRandomRangeMax4.y;
		}
		bool retry = true;
		while (retry)
		{
			BriterenSlotBattleController2.EffectRandomPos effectRandomPos = BriterenSlotBattleController2.EffectRandomPos._A;
			BriterenSlotBattleController2.EffectRandomPos drawnPos = BriterenSlotBattleController2.EffectRandomPos._NONE;
			bool eUsed = false;
			for (int i = 0; i < this.slotLoopEffectRandomTemp.Length; i++)
			{
				BriterenSlotBattleController2.EffectRandomPos usedPos = this.slotLoopEffectRandomTemp[i];
				if (usedPos == BriterenSlotBattleController2.EffectRandomPos._E)
				{
					eUsed = true;
					break;
				}
			}
			// Once _E is in the history it cannot be forced again; the region then comes only from
			// the drawn offset's signs.
			if (!eUsed)
			{
				effectRandomPos = (BriterenSlotBattleController2.EffectRandomPos)UnityEngine.Random.Range(0, 5);
			}
			result.x = Vector2.zero.x;
			result.y = Vector2.zero.y;
			if (effectRandomPos != BriterenSlotBattleController2.EffectRandomPos._E)
			{
				int tenthsX = UnityEngine.Random.Range((int)(rangeMin.x * 10f), (int)((rangeMax.x + 0.1f) * 10f));
				int tenthsY = UnityEngine.Random.Range((int)(rangeMin.y * 10f), (int)((rangeMax.y + 0.1f) * 10f));
				result.x = tenthsX * 0.1f;
				result.y = tenthsY * 0.1f;
				if (result.x > 0f && result.y > 0f)
				{
					drawnPos = BriterenSlotBattleController2.EffectRandomPos._A;
				}
				else if (result.x > 0f && result.y < 0f)
				{
					drawnPos = BriterenSlotBattleController2.EffectRandomPos._B;
				}
				else if (result.x < 0f && result.y > 0f)
				{
					drawnPos = BriterenSlotBattleController2.EffectRandomPos._C;
				}
				else if (result.x < 0f && result.y < 0f)
				{
					drawnPos = BriterenSlotBattleController2.EffectRandomPos._D;
				}
				else
				{
					drawnPos = BriterenSlotBattleController2.EffectRandomPos._E;
				}
			}
			else
			{
				drawnPos = BriterenSlotBattleController2.EffectRandomPos._E;
			}
			int extraTenthsX = UnityEngine.Random.Range((int)(extraRangeMin.x * 10f), (int)((extraRangeMax.x + 0.1f) * 10f));
			int extraTenthsY = UnityEngine.Random.Range((int)(extraRangeMin.y * 10f), (int)((extraRangeMax.y + 0.1f) * 10f));
			// The region was already chosen from the base offset, so this extra shift does not
			// affect the check against the history.
			result.x += extraTenthsX * 0.1f;
			result.y += extraTenthsY * 0.1f;
			// The first pick after a reset is accepted unconditionally. Later picks are compared
			// only against entries before the first _NONE.
			if (this.slotLoopEffectRandomCount != 0)
			{
				bool usedBefore = false;
				for (int j = 0; j < this.slotLoopEffectRandomTemp.Length; j++)
				{
					BriterenSlotBattleController2.EffectRandomPos usedPos = this.slotLoopEffectRandomTemp[j];
					if (usedPos == BriterenSlotBattleController2.EffectRandomPos._NONE)
					{
						break;
					}
					if (usedPos == drawnPos)
					{
						usedBefore = true;
						break;
					}
				}
				if (!usedBefore)
				{
					retry = false;
				}
			}
			else
			{
				retry = false;
			}
			if (!retry)
			{
				this.slotLoopEffectRandomTemp[this.slotLoopEffectRandomCount] = drawnPos;
				this.slotLoopEffectRandomCount++;
				bool allFilled = true;
				BriterenSlotBattleController2.EffectRandomPos last_pos = BriterenSlotBattleController2.EffectRandomPos._NONE;
				for (int k = 0; k < this.slotLoopEffectRandomTemp.Length; k++)
				{
					BriterenSlotBattleController2.EffectRandomPos usedPos = this.slotLoopEffectRandomTemp[k];
					if (usedPos == BriterenSlotBattleController2.EffectRandomPos._NONE)
					{
						allFilled = false;
						break;
					}
					last_pos = usedPos;
				}
				// When all five slots are used, the history is cleared but the last region is
				// kept, so the next pick cannot repeat it straight away.
				if (allFilled)
				{
					this.slotLoopEffectRandomInitBase(true, last_pos);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Non-loop types leave the counters untouched; slotLoopEffectUpdate ignores them anyway.
	/// </summary>
	private void slotLoopEffectInit(NorvaLix.GamblerSlotType slot_type)
	{
		if (this.isLoopEffect(slot_type))
		{
			this.slotLoopEffectNumCount = 0f;
			this.slotLoopEffectTimeCount = 0f;
			this.slotLoopEffectRandomInit();
		}
	}

	private void slotLoopEffectRandomInit()
	{
		this.slotLoopEffectRandomInitBase(false, BriterenSlotBattleController2.EffectRandomPos._NONE);
	}

	private void slotLoopEffectRandomInitBase(bool last_set, BriterenSlotBattleController2.EffectRandomPos last_pos)
	{
		this.slotLoopEffectRandomCount = 0;
		for (int i = 0; i < this.slotLoopEffectRandomTemp.Length; i++)
		{
			this.slotLoopEffectRandomTemp[i] = BriterenSlotBattleController2.EffectRandomPos._NONE;
		}
		if (last_set)
		{
			// These checks always pass after the reset to 0 above, so a kept region always goes
			// into slot 0.
			if (this.slotLoopEffectRandomCount >= 0)
			{
				if (this.slotLoopEffectRandomCount < this.slotLoopEffectRandomTemp.Length)
				{
					this.slotLoopEffectRandomTemp[this.slotLoopEffectRandomCount] = last_pos;
					this.slotLoopEffectRandomCount++;
				}
			}
		}
	}

	/// <summary>
	/// Returns true while more loop effects are due. With slotDropNum 3: the first effect fires on
	/// entering the effect state, the second after 1 s and the third after 2 s. At 3 s the count
	/// has reached 3, so it returns false. The timer stays at the delay, so every later call
	/// returns false at once.
	/// </summary>
	private bool slotLoopEffectUpdate(NorvaLix.GamblerSlotType slot_type)
	{
		if (!this.isLoopEffect(slot_type))
		{
			return false;
		}
		if (this.slotLoopEffectTimeCount < this.slotLoopEffectTimeDelay)
		{
			this.slotLoopEffectTimeCount += Time.deltaTime;
			if (this.slotLoopEffectTimeCount >= this.slotLoopEffectTimeDelay)
			{
				this.slotLoopEffectTimeCount = this.slotLoopEffectTimeDelay;
				if (this.slotLoopEffectNumCount >= this.slotDropNum)
				{
					return false;
				}
				this.slotGoEventSkillLoop(slot_type);
				this.slotLoopEffectTimeCount = 0f;
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	private bool isLoopEffect(NorvaLix.GamblerSlotType slot_type)
	{
		switch (slot_type)
		{
		case NorvaLix.GamblerSlotType.WEPON_FEVER:
		case NorvaLix.GamblerSlotType.DRESS_FEVER:
		case NorvaLix.GamblerSlotType.ACCESORY_FEVER:
		case NorvaLix.GamblerSlotType.GOODS_FEVER:
		case NorvaLix.GamblerSlotType.GOLDEN_TIME:
		case NorvaLix.GamblerSlotType.ROYAL_BOX:
			return true;
		}
		return false;
	}

	private bool slotEffectUpdate(NorvaLix.GamblerSlotType slot_type)
	{
		// Both calls are made every frame without short-circuiting, so the loop timer keeps
		// advancing during the main skill interval.
		bool inInterval = this.isSlotMainEventSkillInterval();
		bool loopUpdated = this.slotLoopEffectUpdate(slot_type);
		return inInterval || loopUpdated;
	}

	private void setReelStopState(bool is_kakuhen, bool stop)
	{
		if (!is_kakuhen)
		{
			this.slotReelStopState = stop;
		}
		else
		{
			this.slotReelStopState2 = stop;
		}
	}

	public bool isReelStopState(bool is_kakuhen)
	{
		return (!is_kakuhen) ? this.slotReelStopState : this.slotReelStopState2;
	}

	private void slotIdleWaitStop()
	{
		if (this.slotReelState != BriterenSlotBattleController2.SlotReelState._ROOL)
		{
			return;
		}
		this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP);
	}

	/// <summary>
	/// Reached by Invoke or tapStop; the guard makes any later duplicate call harmless.
	/// </summary>
	private void slotIdleWaitStop2()
	{
		if (this.slotReelState != BriterenSlotBattleController2.SlotReelState._ROOL2)
		{
			return;
		}
		this.setReelState(BriterenSlotBattleController2.SlotReelState._STOP2);
	}

	/// <summary>
	/// If the body is not in _IDLE when this fires, it does nothing and is not rescheduled.
	/// </summary>
	private void slotIdleWaitOut()
	{
		if (this.slotState != BriterenSlotBattleController2.SlotState._IDLE)
		{
			return;
		}
		this.setStateAndAnim(BriterenSlotBattleController2.SlotState._OUT);
	}

	/// <summary>
	/// Writes the preview or normal position into scrRotStretch, then applies that position and the
	/// matching scale to the target. The aspect is cached even when the target or stretch is
	/// missing, so an unchanged aspect is not retried on later frames.
	/// </summary>
	private void updateRotationStretch(GoeSceneManager.SCREEN_ACPECT set_screenAspect, bool force)
	{
		if (!force && this.screenAspect == set_screenAspect)
		{
			return;
		}
		this.screenAspect = set_screenAspect;
		Transform transform = this.slotTargetObjTrans;
		if (transform != null)
		{
			if (this.scrRotStretch != null)
			{
				bool previewPosition = false;
				NorvaLix.SkillPreviewType skillPreviewType = GoeDynamicStatusManager.Instance.BattleData.skillPreviewType;
				if (skillPreviewType != NorvaLix.SkillPreviewType.ITEM_EQUIP_SKILL_UP_GRADE && skillPreviewType != NorvaLix.SkillPreviewType.CHARACTER)
				{
					previewPosition = false;
				}
				else
				{
					previewPosition = true;
				}
				if (set_screenAspect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
				{
					if (!previewPosition)
					{
						this.scrRotStretch.positionH = this.slotPosH;
					}
					else
					{
						this.scrRotStretch.positionH = this.slotPosSkillPreviewH;
					}
					transform.localPosition = this.scrRotStretch.positionH;
					transform.localScale = this.scrRotStretch.scaleH;
				}
				else
				{
					if (!previewPosition)
					{
						this.scrRotStretch.positionV = this.slotPosV;
					}
					else
					{
						this.scrRotStretch.positionV = this.slotPosSkillPreviewV;
					}
					transform.localPosition = this.scrRotStretch.positionV;
					transform.localScale = this.scrRotStretch.scaleV;
				}
			}
		}
	}

	/// <summary>
	/// false adds one to the manager's pause button invisible count and true removes one. Start and
	/// the final _OUT step each call it once per slot.
	/// </summary>
	private void setPauseGUI(bool sw)
	{
		if (!sw)
		{
			NorvaLixManager.Instance.AddPauseButtonInvisibleCount();
		}
		else
		{
			NorvaLixManager.Instance.DelPauseButtonInvisibleCount();
		}
	}
}
