/*
 * Integer-backed enums shared across the game: tutorial steps and their categories, dialog and
 * callback results, battle modes, stage and item kinds, and accounting items. Several enums set
 * explicit values that skip numbers or restart the count, so a member's position in the list does
 * not always tell its value. TutorialID is laid out in numeric blocks whose first values match the
 * TutorialType constants. These types hold no state or logic; CallBackType and AccountEventType
 * are the values that the CallBack delegates pass.
 */
using System;

namespace NorvaLix
{
	/// <summary>
	/// Unlisted members count up from the previous explicit value, so TUTORIAL_BATTLE_DENDRO_01 is
	/// 1001 and TUTORIAL_BATTLE_GACHA_01 is 1013.
	/// </summary>
	public enum TutorialID
	{
		TUTORIAL_START,
		TUTORIAL_BATTLE_START = 1000,
		TUTORIAL_BATTLE_DENDRO_01,
		TUTORIAL_BATTLE_KNOCK_01,
		TUTORIAL_BATTLE_SKILL_01,
		TUTORIAL_BATTLE_SKILL_SENKA_01,
		TUTORIAL_BATTLE_BOSS_DANGER,
		TUTORIAL_BATTLE_FELNITE_01,
		TUTORIAL_BATTLE_FESTIG_01,
		TUTORIAL_BATTLE_ABNORMAL_01,
		TUTORIAL_BATTLE_CHARGE_01,
		TUTORIAL_BATTLE_MVP_01,
		TUTORIAL_BATTLE_MVP_02,
		TUTORIAL_BATTLE_ULT_01,
		TUTORIAL_BATTLE_GACHA_01,
		TUTORIAL_RESURRECTION = 2000,
		TUTORIAL_RESURRECTION_01,
		TUTORIAL_RESURRECTION_02,
		TUTORIAL_RESURRECTION_03,
		TUTORIAL_GETBOX = 3000,
		TUTORIAL_GETBOX_SILVER_01,
		TUTORIAL_GETBOX_GOLD_01,
		TUTORIAL_GETBOX_RAINBOW_01,
		TUTORIAL_GETBOX_JEWEL_01,
		TUTORIAL_BOXBUY = 3500,
		TUTORIAL_BOXBUY_01,
		TUTORIAL_BOXBUY_02,
		TUTORIAL_GACHA = 4000,
		TUTORIAL_GACHA_01,
		/// <summary>
		/// TUTORIAL_HOMEBUTTON01 is 5000 and TUTORIAL_HELPBUTTON01 is 5001; the block then jumps to
		/// 5005, so TUTORIAL_FRIEND03 ends at 5013.
		/// </summary>
		TUTORIAL_HOMEBUTTON01 = 5000,
		TUTORIAL_HELPBUTTON01,
		TUTORIAL_MYROOMBUTTON01 = 5005,
		TUTORIAL_MYROOMBUTTON02,
		TUTORIAL_ACCESSORY01,
		TUTORIAL_ACCESSORY02,
		TUTORIAL_SKILLSET01,
		TUTORIAL_SKILLSET02,
		TUTORIAL_FRIEND01,
		TUTORIAL_FRIEND02,
		TUTORIAL_FRIEND03,
		TUTORIAL_HOME01 = 7000,
		TUTORIAL_HOME02,
		TUTORIAL_HOME03,
		TUTORIAL_HOME04,
		/// <summary>
		/// Set apart at 7030, after TUTORIAL_HOME04 at 7003, so it sits in the 7000 block instead
		/// of beside the other friend steps in the 5000 block.
		/// </summary>
		TUTORIAL_FRIEND04 = 7030,
		TUTORIAL_MYROOM01 = 8000,
		TUTORIAL_MYROOM02,
		TUTORIAL_MYROOM03,
		TUTORIAL_MYROOM04,
		/// <summary>
		/// TUTORIAL_FIELD01 through TUTORIAL_FIELD35 run from 9000 to 9034.
		/// </summary>
		TUTORIAL_FIELD01 = 9000,
		TUTORIAL_FIELD02,
		TUTORIAL_FIELD03,
		TUTORIAL_FIELD04,
		TUTORIAL_FIELD05,
		TUTORIAL_FIELD06,
		TUTORIAL_FIELD07,
		TUTORIAL_FIELD08,
		TUTORIAL_FIELD09,
		TUTORIAL_FIELD10,
		TUTORIAL_FIELD11,
		TUTORIAL_FIELD12,
		TUTORIAL_FIELD13,
		TUTORIAL_FIELD14,
		TUTORIAL_FIELD15,
		TUTORIAL_FIELD16,
		TUTORIAL_FIELD17,
		TUTORIAL_FIELD18,
		TUTORIAL_FIELD19,
		TUTORIAL_FIELD20,
		TUTORIAL_FIELD21,
		TUTORIAL_FIELD22,
		TUTORIAL_FIELD23,
		TUTORIAL_FIELD24,
		TUTORIAL_FIELD25,
		TUTORIAL_FIELD26,
		TUTORIAL_FIELD27,
		TUTORIAL_FIELD28,
		TUTORIAL_FIELD29,
		TUTORIAL_FIELD30,
		TUTORIAL_FIELD31,
		TUTORIAL_FIELD32,
		TUTORIAL_FIELD33,
		TUTORIAL_FIELD34,
		TUTORIAL_FIELD35,
		TUTORIAL_EVENTSTAGE01 = 10000,
		TUTORIAL_EVENTSTAGE02,
		TUTORIAL_EVENTSTAGE03,
		TUTORIAL_EVENTSTAGE04,
		/// <summary>
		/// Set to 9039, so it comes after the field steps and below TUTORIAL_EVENTSTAGE01 (10000),
		/// instead of following TUTORIAL_EVENTSTAGE04 (10003).
		/// </summary>
		TUTORIAL_EVENTSTAGE05 = 9039,
		TUTORIAL_BOSSBATTLE01 = 11000,
		TUTORIAL_BOSSBATTLE02,
		TUTORIAL_BOSSBATTLE03,
		TUTORIAL_BOSSBATTLE04,
		TUTORIAL_LIMITEDBOSSBATTLE01 = 12000,
		TUTORIAL_LIMITEDBOSSBATTLE02,
		TUTORIAL_LIMITEDBOSSBATTLE03,
		TUTORIAL_LIMITEDBOSSBATTLE04,
		TUTORIAL_RAID01 = 14000,
		TUTORIAL_RAID02,
		TUTORIAL_RAID03,
		TUTORIAL_RAID04,
		TUTORIAL_RAID05,
		TUTORIAL_RAID06,
		TUTORIAL_ATTENTION = 16000,
		TUTORIAL_START_PERMITTED = 19000,
		TUTORIAL_END_PERMITTED,
		TUTORIAL_END = 20000,
		/// <summary>
		/// Takes 20001, one past TUTORIAL_END, so its value is not the number of members.
		/// </summary>
		TUTORIAL_COUNT
	}

	/// <summary>
	/// Each value equals the first TutorialID of a block, for example TUTORIAL_TYPE_WORLDMAP and
	/// TUTORIAL_HOMEBUTTON01 are both 5000; TUTORIAL_TYPE_MYROOM (8000) is listed before
	/// TUTORIAL_TYPE_HOME (7000), so list order is not value order.
	/// </summary>
	public enum TutorialType
	{
		TUTORIAL_TYPE_START,
		TUTORIAL_TYPE_BATTLE = 1000,
		TUTORIAL_TYPE_RESURRECTION_BATTLE = 2000,
		TUTORIAL_TYPE_GETBOX = 3000,
		TUTORIAL_TYPE_BOXBUY = 3500,
		TUTORIAL_TYPE_GACHA = 4000,
		TUTORIAL_TYPE_WORLDMAP = 5000,
		TUTORIAL_TYPE_MYROOM = 8000,
		TUTORIAL_TYPE_HOME = 7000,
		TUTORIAL_TYPE_FIELD = 9000,
		TUTORIAL_TYPE_EVENT = 10000,
		TUTORIAL_TYPE_BOSS = 11000,
		TUTORIAL_TYPE_LIMITEDBOSS = 12000,
		TUTORIAL_TYPE_RAID = 14000,
		TUTORIAL_TYPE_ATTENTION = 16000,
		TUTORIAL_TYPE_PERMITTED = 19000,
		TUTORIAL_TYPE_END = 20000
	}

	public enum TutorialResurrectionStep
	{
		RETRY,
		REZ_AREA,
		REZ_EXECUTE
	}

	public enum DialogType
	{
		YES_NO,
		OK_CANCEL,
		OK,
		C_OK
	}

	/// <summary>
	/// The CallBack delegate hands its handlers one of these values.
	/// </summary>
	public enum CallBackType
	{
		YES,
		NO,
		OK,
		CANCEL,
		EXTRA
	}

	public enum AttributeType
	{
		None,
		Goo,
		Choki,
		Par,
		Multi
	}

	/// <summary>
	/// Values run from 1 (Level) to 12 (TreasureChallenge), and MAX is 13; no member is 0, so
	/// default(AchievementType) has no name.
	/// </summary>
	public enum AchievementType
	{
		Level = 1,
		Member,
		Skill,
		Stage,
		ItemCreate,
		Monster,
		CoinTreasure,
		Other,
		Search,
		Supporter,
		Casino,
		TreasureChallenge,
		MAX
	}

	public enum AchievementDisplayType
	{
		Level = 1,
		Member,
		Skill,
		Stage,
		ItemCreate,
		Monster,
		CoinTreasure,
		Other,
		Search,
		Supporter,
		Casino,
		/// <summary>
		/// Collabo and Season jump to 50 and 51, while MAX stays at 14, above Casino (11) but below
		/// these two.
		/// </summary>
		Collabo = 50,
		Season,
		MAX = 14
	}

	public enum NetworkError
	{
	}

	public enum ItemType
	{
		Exp,
		Coin,
		WoodBox,
		SilverBox,
		GoldBox,
		RainbowBox,
		ThiefBox,
		JewelBox,
		RagBag,
		PlatinumBox
	}

	/// <summary>
	/// Values do not follow declaration order: ExpPrincessAcce is 8 and Coin restarts the count at
	/// 4, so Coin through GoldBox take 4 to 7 and RainbowBox onward take 9 to 13, with each number
	/// from 0 to 13 used once. The same names carry different numbers in ItemType (Coin is 1
	/// there), so a numeric cast between the two enums does not keep the name.
	/// </summary>
	public enum DropItemType
	{
		None,
		ExpWeapon,
		ExpAcce,
		ExpPrincess,
		ExpPrincessAcce = 8,
		Coin = 4,
		WoodBox,
		SilverBox,
		GoldBox,
		RainbowBox = 9,
		ThiefBox,
		JewelBox,
		RagBag,
		PlatinumBox
	}

	/// <summary>
	/// ChallengeMax (99810) lies midway between Min (99800) and Max (99820).
	/// </summary>
	public enum GroupStageIDRange
	{
		Min = 99800,
		ChallengeMax = 99810,
		Max = 99820
	}

	[Serializable]
	public enum WorldMapMode
	{
		Enter,
		Moving
	}

	public enum CharacterType
	{
		Player,
		Friend,
		Npc
	}

	/// <summary>
	/// None is the last member (10), so default(DirMode) is Free, not None.
	/// </summary>
	public enum DirMode
	{
		Free,
		Right,
		MoveRight,
		TargetRight,
		TargetEnemy,
		MoveBullet,
		MoveLeftRight,
		SmoothLeftRight,
		Front,
		Left,
		None
	}

	public enum CharaMode
	{
		None,
		Enter,
		Set,
		Pull,
		ShotWait,
		Shot,
		HitSkill,
		TapSkill,
		Standby,
		SecondSkill,
		FrontBackStep,
		Dead,
		Out,
		Win,
		Lose,
		Bullet,
		RouletteWait,
		DeadOut,
		Transform,
		Surprise,
		Sleep,
		PreViewShot,
		LoseAWave,
		PreViewSet,
		Runaway,
		Resurrection
	}

	public enum ChangeStateType
	{
		None,
		AttackUp,
		DefUp,
		ToStrong,
		ToWeak
	}

	public enum BuffType
	{
		None,
		Guard,
		Curse,
		Onmyouji,
		Poison,
		Steal,
		Stun,
		BehemothShield,
		DamageReflect,
		Darkness,
		AttackUp,
		DefenceDown,
		AttackDown,
		NotRecoveryHp,
		PermanentAttackUp,
		PermanentDefenceUp,
		ATField,
		SweetsShield,
		AttributeBreak,
		DeadlyPoison,
		ATFieldEva,
		Burn,
		OneMoreAttack,
		Resurrection,
		ForbidShot,
		InvalidBadStatus
	}

	public enum HitSkillPos
	{
		HitColliderOrigin,
		HitCharacterCenter,
		HitPoint
	}

	/// <summary>
	/// TenMillion is set to 5, so 3 and 4 have no name, and the last three members take 6, 7 and 8.
	/// </summary>
	public enum BattleStageType
	{
		Normal,
		Lupin,
		ToaruEndymion,
		TenMillion = 5,
		FairyTailAcnologia,
		SevenSinRedDemon,
		CollaborationEva,
		MagiYorishiro
	}

	public enum BattleRankType
	{
		Normal,
		Technical,
		Ultimate
	}

	/// <summary>
	/// Normal, Lupin and TenMillion share their numbers (0, 1 and 5) with BattleStageType; here
	/// TenMillion reaches 5 implicitly, after NoBgAlphaFade at 4.
	/// </summary>
	public enum BattleWaveType
	{
		Normal,
		Lupin,
		LadyleeTangleroad,
		HatsuneMiku,
		NoBgAlphaFade,
		TenMillion
	}

	public enum ChallengeStageStartID
	{
		VAL = 10000
	}

	public enum CasinoStageID
	{
		val = 14000
	}

	/// <summary>
	/// Slot equals CasinoStageID.val (14000); Other (-1) and WorldMap (99999) fall outside the
	/// 14000 to 14099 span of the other members.
	/// </summary>
	public enum CasinoGameType
	{
		Other = -1,
		WorldMap = 99999,
		Slot = 14000,
		Poker = 14001,
		Exchange = 14099
	}

	public enum BattleMenu
	{
		None,
		OverContinue,
		OverRetry,
		OverWorld,
		ContinueOk,
		ContinueCancel,
		ContinueBuy,
		ContinueBuyCancel,
		ContinueTicketOk,
		Pause,
		MenuResume,
		MenuHelp,
		MenuHelpBack,
		MenuRetry,
		MenuWorld,
		MenuBanner,
		ClearNext,
		ScoreNext,
		MvpBounusNext,
		ExBossOk,
		ExBossCancel,
		PayExOk,
		PayExBuy,
		PayExBuySetup,
		PayExBuyCancel,
		PayExBuyCancelSetup,
		PayExCancel,
		PayExContinueOk,
		PrincessSkillWindowOpen,
		PrincessSkillWindowClose
	}

	public enum BattleTutorialPhase
	{
		None = 0,
		LoseInfo = 500,
		SendServer1 = 501
	}

	public enum StoryMenu
	{
		None,
		BackClose,
		Skip,
		Quest,
		ResultNext,
		ContinueOk,
		ContinueCancel,
		DataSendRetry,
		ChallengeResultNext
	}

	public enum EnemyAI
	{
		None,
		Always,
		HpLessPercent,
		HpGreaterPercent,
		PartsExist,
		PartsBreake,
		TurnEqual,
		TurnLess,
		TurnGreater
	}

	/// <summary>
	/// AreaNormal comes first, so default(EventStageType) is AreaNormal and None is 1.
	/// </summary>
	public enum EventStageType
	{
		AreaNormal,
		None,
		Normal,
		Special,
		Guerrilla,
		ExTreasureShip,
		Week,
		Collabo,
		Seasonal,
		OneTime,
		Casino,
		BanKakusei,
		LevelChange_Collabo,
		ChaseTreasureShip,
		PlayTimeLimit
	}

	public enum EventStageNoticeType
	{
		TreasureBoxAttack,
		NightMareHalloween,
		TreasureHouse,
		IceLand,
		PurpleFlame,
		GuerrillaBoss
	}

	public enum IndividualUpgradeOFF
	{
		val = 999
	}

	public enum AreaCategory
	{
		NormalAreaMin = 1,
		NormalAreaMax = 99
	}

	/// <summary>
	/// The G_ members run from 501 to 508, and G_PRINCESS_MIRACLE, G_GOLDEN_TIME and G_OH_MY_GOD
	/// are exactly 500 above PRINCESS_MIRACLE (2), GOLDEN_TIME (7) and OH_MY_GOD (8).
	/// </summary>
	public enum GamblerSlotType
	{
		ROYAL_BOX = 1,
		PRINCESS_MIRACLE,
		WEPON_FEVER,
		DRESS_FEVER,
		ACCESORY_FEVER,
		GOODS_FEVER,
		GOLDEN_TIME,
		OH_MY_GOD,
		G_PLATINUM_BOX = 501,
		G_PRINCESS_MIRACLE,
		G_NONE_503,
		G_RED_BOX,
		G_WOOD_BOX,
		G_NONE_506,
		G_GOLDEN_TIME,
		G_OH_MY_GOD
	}

	public enum AdvertisementType
	{
		WEB = 1,
		SLOT,
		PACKAGE
	}

	public enum BGType
	{
		Default,
		Event
	}

	public enum AttackFeature
	{
		None,
		InstantDeath
	}

	public enum AccountEventType
	{
		NONE,
		SUCCESS,
		FAILED,
		CANCEL
	}

	public enum AccountItemType
	{
		COIN = 1,
		GATYA
	}

	public enum AccountingItemType
	{
		Gold = 1,
		Ticket,
		Area
	}

	/// <summary>
	/// Gold1 to Gold9 take 1 to 9, Ticket1 to Ticket3 take 10 to 12, and Area is 13; None is 0 and
	/// is the default.
	/// </summary>
	public enum AccountingItemID
	{
		None,
		Gold1,
		Gold2,
		Gold3,
		Gold4,
		Gold5,
		Gold6,
		Gold7,
		Gold8,
		Gold9,
		Ticket1,
		Ticket2,
		Ticket3,
		Area
	}
}
