/*
 * Holds the shared numeric vocabulary of the game client: item categories, jobs, layers, stage
 * phases, server request kinds and server error codes, spread over several namespaces, plus the
 * delegate and interface shapes used by an in-game debugger. Most of these enums are used as
 * numbers as well as names. Several mark inclusive bands with MIN/MAX pairs, several end in a
 * count sentinel, and a few hold one member that serves as a named integer constant. Members
 * written with an explicit value keep that value wherever they sit. A member without one is
 * numbered by its position, so inserting it shifts every later value. No type here holds state or
 * needs its calls made in any order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorvaLix {
  /// <summary>
  /// The MIN/MAX pairs mark inclusive bands: 1–89, 101–189, 300–399, 400–499, 510–599, 600–689,
  /// 700–789 and 800–889. Single categories sit between them, at 90–100 and 197–260. A value's band
  /// is therefore found by range comparison, and a new category only counts as part of a band if
  /// its number falls inside that band.
  /// </summary>
  public enum ItemCategory {
    // 武器
    CHARA                        = 0,
    /// <summary>
    /// WEAPON_MIN and WEAPON_MAX2 bound the span 1 through 89. The span 101–189 declared further
    /// down is this one shifted up by exactly 100, so weapon category 5 lines up numerically with
    /// 105.
    /// </summary>
    WEAPON_MIN                   = 1,
    WEAPON_MAX2                  = 89,
    // 課題用チケット
    GoldTicket                   = 90,
    ContinueTicket               = 91,
    Tiare                        = 92,
    SlotLevelGold                = 93,
    FriendTicket                 = 94,
    PremiumTicket                = 95,
    SlotGold                     = 96, // スロットゴールド
    // 装飾品
    ACCSE                        = 97,
    // 王女
    PRINCESS                     = 98,
    // 王女数が変動するメダル
    MEDAL                        = 99,
    // 武器カテゴリの強化石
    MAGIC_STONE                  = 100,
    /// <summary>
    /// MAGIC_JOB_STONE_MIN and MAGIC_JOB_STONE_MAX are WEAPON_MIN and WEAPON_MAX2 plus 100.
    /// MAGIC_STONE at 100 sits just below this band, not inside it.
    /// </summary>
    MAGIC_JOB_STONE_MIN          = 101,
    MAGIC_JOB_STONE_MAX          = 189,
    // 装飾品カテゴリの強化石
    MAGIC_ACCSE_STONE            = 197,
    // コスチュームカテゴリの強化石
    MAGIC_DRESS_STONE            = 198,
    // コスチューム強化石（イベント）
    MAGIC_EVENT_STONE            = 199,
    // 王女装飾品  種類
    PRINCESS_ACCSE_TOP           = 200,
    /// <summary>
    /// HAND through INST (201–205) match the recipe members 401–405 one-for-one, offset by 200.
    /// PRINCESS_ACCSE_TOP at 200 pairs the same way with MIXED_RECIP_ITEM_PRINCESS_ACCSE_MIN at
    /// 400.
    /// </summary>
    PRINCESS_ACCSE_HAND          = 201,
    PRINCESS_ACCSE_HEAD          = 202,
    PRINCESS_ACCSE_BACK          = 203,
    PRINCESS_ACCSE_AURA          = 204,
    PRINCESS_ACCSE_INST          = 205,
    // 武器専用の特別なキャラ
    COLLABO_CHARA_ONLY_WEAPON    = 248,
    // 夢見の羅針盤 探索チケットカテゴリ
    NAVIGATING_TICKET            = 249,
    // サポーター
    SUPPORTER                    = 250,
    // サポーター強化石
    SUPPORTER_UPGRADE_STONE      = 251,
    // 配置型メモリアイテム
    SEARCH_MAP                   = 252,
    // 配置型メモリサポーター追加・拡大アイテム
    SEARCH_ASSISTANCE_ITEM       = 253,
    // 配置型メモリサポーター追加・拡大アイテムの素材
    SEARCH_ASSISTANCE_ITEM_RECIPE = 254,
    // 配置型メモリサポーター進化用アイテム
    SUPPORTER_EVOLUTION_MATERIAL = 255,
    // カジノ CP上限増加アイテム
    CASINO_CP_LIMIT_UP           = 256,
    // メンバーの枠+1アイテム
    MEMBER_PLUS_ONE              = 257,
    // 進化サポーター（課金サポーター）
    EVOLUTION_SUPPORTER          = 260,
    // レシピ素材アイテム
    MIXED_RECIP_ITEM_MIN         = 300,
    /// <summary>
    /// TOP at 301 sits just above MIN. The accessory and dress recipe members at 397 and 398 are
    /// still inside 300–399, so a test against MIN and MAX counts them as recipe items too.
    /// </summary>
    MIXED_RECIP_ITEM_TOP         = 301,
    // コスチュームや装飾品のスロット強化に使うレシピ素材アイテム
    MIXED_RECIP_ACCSE_ITEM       = 397,
    MIXED_RECIP_DRESS_ITEM       = 398,
    MIXED_RECIP_ITEM_MAX         = 399,
    
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_MIN       = 400,
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_HAND      = 401,
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_HEAD      = 402,
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_BACK      = 403,
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_AURA      = 404,
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_INST      = 405,
    /// <summary>
    /// With MAX at 499, this band also contains 490, MIXED_RECIP_ITEM_UPGRADE_STONE, declared just
    /// below. A range test on 400–499 matches that value as well as the princess accessory recipes.
    /// </summary>
    MIXED_RECIP_ITEM_PRINCESS_ACCSE_MAX       = 499,
    // 強化石を大量に作成するために必要
    MIXED_RECIP_ITEM_UPGRADE_STONE            = 490,
    // アイテム強化石
    MIXED_RECIP_ITEM_STONE                    = 500,
    // レアリティ昇華本
    MIXED_RECIP_ITEM_STONE_BOOK               = 501,
    // 超越素材
    ULTIMATE_MATERIAL                         = 502,
    // 覚醒素材
    MIXED_RECIP_KAKUSEI_BOOK_MIN              = 510,
    /// <summary>
    /// MIN and SWORDMAN share the value 510, which C# allows. The two names are the same value, so
    /// a switch cannot have a case label for each, and turning 510 back into a name may give either
    /// one.
    /// </summary>
    MIXED_RECIP_KAKUSEI_BOOK_SWORDMAN         = 510, // 剣士覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_BOWMAN           = 511, // 弓兵覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_LANCEMAN         = 512, // 槍兵覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_MAGICIAN         = 513, // 魔術師覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_SNIPER           = 514, // スナイパー覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_SAMURAI          = 515, // 侍覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_GUNMAN           = 516, // ガンマン覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_EXECUTER         = 517, // エクスキューター覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_FERALCHILD       = 518, // フェラルチャイルド覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_MONK             = 519, // モンク覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_BARD             = 520, // 吟遊詩人覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_NINJA            = 521, // 忍者覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_GUARD            = 522, // ガード覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_ESPER            = 523, // エスパー覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_ASSASSIN         = 524, // アサシン覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_CAPTAIN          = 525, // キャプテン覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_MECHANIC         = 526, // メカニック覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_PILOT            = 527, // パイロット覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_ONMYOUJI         = 528, // 陰陽師覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_HAMMER           = 529, // ハンマー覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_CLOWN            = 530, // ピエロ覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_VAMPIRE          = 531, // ヴァンパイア覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_PATISSIER        = 532, // パティシエ覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_THIEF            = 533, // シーフ覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_DEVILMAN         = 534, // デビルマン覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_GAMBLER          = 535, // ギャンブラー覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_CYBORG           = 536, // サイボーグ覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_PERFORMER        = 537, // パフォーマー覚醒書
    MIXED_RECIP_KAKUSEI_BOOK_KAMINARISAMA     = 538, // カミナリ様覚醒書
    /// <summary>
    /// With MAX at 599 and the last book at 538, the values 539–598 are still free inside this
    /// band.
    /// </summary>
    MIXED_RECIP_KAKUSEI_BOOK_MAX              = 599,
    // 基本量産型
    KAKUSEI_PLAYER_WEAPON_MIN                 = 600,
    KAKUSEI_PLAYER_WEAPON_MAX                 = 689,
    MAGIC_STONE_KAKUSEI_MIN          = 700,
    MAGIC_STONE_KAKUSEI_MAX          = 789,
    KAKUSEI_NPC_WEAPON_MIN                    = 800,
    KAKUSEI_NPC_WEAPON_MAX                    = 889,
  }

  /// <summary>
  /// Sort keys start at 1000, above the highest ItemCategory value (889). The two sets of numbers
  /// never overlap, so one integer can hold either without ambiguity.
  /// </summary>
  public enum ItemCategoryTypeSortKey {
    ACCSE                     = 1000,
    PRINCESS                  = 1001,
    PRINCESS_ACCSE            = 1002,
    MAGIC_STONE               = 1003,
    RECIPE_ITEM               = 1004,
    SUCCESS_UP_ITEM           = 1005,
    ULTIMATE_MATERIAL         = 1006,
    SUPPORTER                 = 1007,
    SEARCH                    = 1008,
    PLUS_ONE                  = 1009,
  }

  /// <summary>
  /// Every value here is explicit and unrelated to declaration order. None at 0 is what an ItemID
  /// field holds before it is assigned, since an enum defaults to zero.
  /// </summary>
  public enum ItemID {
    None                      = 0,
    ToaruShititenShititou     = 50451,
    FateExcalibur             = 10650,
    FateCaladbolg             = 10651,
    Eva1st_PositronRifle      = 129550,
    Eva0th_N2Missile          = 219550,
    FateGaeBolg               = 30551,
    Masou_Sayaka              = 10454,
    Masou_Kyoko               = 30452,
    Masou_Mami                = 120453,
    MisakaMikotoCoin          = 440550,
    FairyTailAquariusKey      = 440551,
    ReliefBow                 = 20651,
    SevenSinLizSword          = 10652,
    SevenSinGroundGladius     = 170650,
    Eva2nd_ThunderSpear       = 10653,
    MagiAlibabaAmonSword      = 10654,
    MagiAladdinAladdinStaff   = 40650,
  }

  /// <summary>
  /// Members after None take implicit values: Hit is 1 and BlockBuff is 12. Inserting a member
  /// anywhere but the end renumbers those below it.
  /// </summary>
  public enum NotifyBlockType {
    None = 0,
    Hit,
    Dodge,
    UnitFeature,
    BattleController,
    MutekiUnit,
    MutekiBuff,
    BattleStateWin,
    Shield,
    AttributeResist,
    InvalidatedDamageByAutoNPC,
    AlreadyDied,
    BlockBuff,
  }

  /// <summary>
  /// The first member, SEARCH_END, takes 0 and there is no None member. A field of this type that
  /// was never set therefore reads as SEARCH_END.
  /// </summary>
  public enum OtherNotificationType {
    SEARCH_END,
    TREASURE_CHALLENGE,
    CP_FULL,
  }

  public enum PartsType {
    /// <summary>
    /// Each value equals its numeric suffix, with Body at 0, so a parts number can be cast straight
    /// to this enum.
    /// </summary>
    Body   = 0,
    Parts1 = 1,
    Parts2 = 2,
    Parts3 = 3,
  }

  /// <summary>
  /// One member used as a named constant. Reading it as a number needs a cast, and
  /// (int)PenetrationPower.Val gives 20000.
  /// </summary>
  public enum PenetrationPower {
    Val = 20000,
  }

  public enum ItemListType {
    /// <summary>
    /// Values are implicit, running from SWORD 0 to SKILL 5.
    /// </summary>
    SWORD,
    BOW,
    SPEAR,
    WAND,
    ACCESSORIES,
    SKILL
  }

  public enum ItemRecipeCategory {
    /// <summary>
    /// val is 300, the same number as ItemCategory.MIXED_RECIP_ITEM_MIN. Because the two are
    /// separate enum types, they compare only after a cast to int.
    /// </summary>
    val = 300,
  }

  public enum Job {
    /// <summary>
    /// All values are explicit but not contiguous: 35–37, 40–41, 45–46, 63, 80–199 and others have
    /// no member, yet casting such an int to Job is still legal and gives an unnamed value.
    /// Declaration order also differs from numeric order; for example, the member at 251 is
    /// declared between 237 and 238. Enum.GetValues returns members sorted by value, not as
    /// written.
    /// </summary>
    Player    = 0,
    SwordMan  = 1,
    BowMan    = 2,
    Lancer    = 3,
    Magic     = 4,
    Samurai   = 5,
    GunMan    = 6,
    Guard     = 7,
    Monk      = 8,
    Ninja     = 9,
    Executer  = 10,
    Esper     = 11,
    Sniper    = 12,
    Wildboy   = 13,
    Minstrel  = 14,
    Assassin  = 15,
    Captain   = 16,
    Hammer    = 17,
    Mechanic  = 18,
    Pilot     = 19,
    Onmyouji  = 20,
    Clown     = 21,
    Vampire   = 22,
    Piedora           = 23, // ピエドラ
    Satan             = 24, // サタン
    Nekorinrin        = 25, // 猫凛々
    Nekomut           = 26, // ネコムー
    Kingoru           = 27, // キンゴル
    Domovoi           = 28, // ドモヴォーイ
    Dezavoi           = 29, // デザヴォーイ
    Metadora          = 30, // メタドラ
    Kinmeta           = 31, // キンメタ
    DgHikari          = 32, // 20220524_光
    DgYukari          = 33, // 20220524_ユカリ
    DgGinji           = 34, // 20220524_銀次
		Eren							= 38, // 20230510_エレン
		Rivai							= 39, // 20230510_リヴァイ
    KyojinEren        = 42, // 20230510_巨人化エレン
    Patissier         = 43, // パティシエ
    Thief             = 44, // シーフ
    Cyborg            = 47, // サイボーグ
    SBByakko          = 48, // 20210317_しろたま_白虎
    SBBehemoth        = 49, // 20210317_しろたま_ベヒモス
    SBKyubi           = 50,
    Performer         = 51, // パフォーマー
    YattermanWan      = 52,
    YattermanPelican  = 53,
    Kaminarisama      = 54, // カミナリ様(衣装は属性所持によって変化)
    YattermanButa     = 55,
    YattermanBoyakki  = 56,
    YattermanTonzura  = 57,
    ToaruZenletor       = 58, // 上条当麻
    ToaruIndex        = 59, // インデックス
    ToaruKanzaki      = 60,
    ToaruMisaka       = 61, // 御坂美琴
    KingdomHeroes     = 62,
    ToaruAccelerator  = 64, // 一方通行
    ToaruSherry       = 65, // シェリー=クロムウェル
    Madoka            = 66, // 鹿目まどか
    Homura            = 67, // 暁美ほむら
    Mami              = 68, // 巴マミ
    Sayaka            = 69, // 美樹さやか
    Kyouko            = 70, // 佐倉杏子
    UltimateMadoka      = 71, // 概念となった円環の理
    Raiden            = 72, // 雷電
    Kapper            = 73, // かっぱぎり
    Lupin             = 74, // ルパン
    Jigen             = 75, // 次元
    Goemon            = 76, // 五右衛門
    Fujiko            = 77, // 不二子
    Zenigata          = 78, // 銭形
    YatterAnkou       = 79,
    Edward            = 200, // エドワード
    Alphonse          = 201, // アルフォンス
    Mustang           = 202, // マスタング
    Hawkeye           = 203, // ホークアイ
    Armstrong         = 204, // アームストロング
    ToaruLastOrder    = 205, // ラストオーダー
    ToaruKuroko       = 206,
    HatsuneMiku       = 207, // 初音ミク
    MikuV3            = 208, // ミクV3
    MikuApend         = 209, // ミクアペンド
    RinLen            = 210, // 鏡音リン・レン
    MegurineLuka      = 211, // 巡音ルカ
    MeikoV3           = 212, // メイコV3
    KaitoV3           = 213, // カイトV3
    FateSaber         = 214, // セイバー
    FateArcher        = 215, // アーチャー
    FateBerserker     = 216, // バーサーカー
    FateRin           = 217, // 遠坂凛
    FateCaster        = 218, // キャスター（クー・フーリン）
    FateGilgamesh     = 219, // アーチャー（ギルガメッシュ）
    FateShirou        = 220, // エミヤシロウ
    Kusudama          = 229, // 熊田さん（くすだま）
    MagicalMirai      = 230, // まほう☆みらいちゃん
    Mikasa            = 221, // ミカサ・アッカーマン
    Eva1st            = 222, // 綾波レイ(初号機)
    Eva0th            = 223, // 綾波レイ(零号機)
    Eva2nd            = 224, // 式波アスカ・ラングレー(弐号機)
    Eva5th            = 225, // 真希波マリ・イラストリアス(五号機)
    Eva1st_Awoken     = 226, // 綾波レイ("初号機"覚醒)
    Eva8th            = 227, // 式波アスカ・ラングレー('八号機')
    Eva13th           = 228,
    DevilHomura       = 231, // デビルほむら
    Nagisa            = 232, // 渚カヲル(マッドモーメントは衣装扱い)
    MeganeHomura      = 233, // 眼鏡ほむら
    FateLancer        = 234, // ランサー
    FateAssasin       = 235, // アサシン
    LinYao            = 236,
    VanHohenheim      = 237, // ヴァン・ホーエンハイム
    GilThunder        = 251, // ギル・サンダー
    ToaruMisakaSanta  = 238, // 御坂美琴（サンタ）
    ToaruStiylMagnus  = 239, // ステイル・マグヌス
    YukiMiku          = 240, // 雪ミク
    Natsu             = 241, // ナツ
    Lucy              = 242, // ルーシィ
    Elsa              = 243, // エルザ
    Grey              = 244, // グレイ
    RibbonHomura      = 245, // リボンほむら（アルティメット）
    Meriodasu         = 246, // メリオダス
    Diannu            = 247, // ディアンヌ
    Van               = 248, // バン
    King              = 249, // キング
    Gouseru           = 250, // ゴウセル
    MagiAlibaba       = 260, // マギ アリババ状態
    MagiAladdin       = 262, // マギ アラジン状態
    TuxedoMeriodasu   = 266, // タキシードメリオダス
    SmallDiannu       = 268, // 幼女ディアンヌ
  }

  // Layer用 enum
  public enum Layer {
    /// <summary>
    /// The values are Unity layer indices, 0 to 31, and the first five match Unity's built-in
    /// layers at the same indices. Indices 3, 6 and 7 have no member. A layer mask is built as 1
    /// &lt;&lt; (int)layer, so Player at 31 sets bit 31, which is the sign bit of an int mask.
    /// </summary>
    Default             = 0,   // デフォルト
    TransparentFX       = 1,   // エフェクト
    IgnoreRaycast       = 2,   // ヒット判定なし
    Water               = 4,   // 水面
    UI                  = 5,   // UI
    UI2D                = 8,   // 2DUI
    UI3D                = 9,   // 3DUI
    UI2D_2              = 10,  // 2DUI 2
    Hit                 = 11,  // ヒット判定用
    UI2D_3              = 12,  // 2DUI 3
    LensFlare           = 13,  // 画像用
    WallWithoutBullet   = 14,  // 弾発射時に透過する壁
    PlayerBullet        = 15,  // プレイヤーの弾のヒット判定
    SkillPreView        = 16,  // スキルプレビュー表示用
    CameraEffect        = 17,  // カメラエフェクト描画用
    NoHit               = 18,  // ヒットしない
    NoneDraw            = 19,  // 何も描画しない
    Mask                = 20,  // マスク描画用(主にStencilで使用)
    SkillWarmUp         = 21,  // スキルウォームアップ
    PopUp               = 22,  // ポップアップ
    StageCoin           = 23,  // ステージコイン
    CenterWall          = 24,  // 画面中央の壁
    Dead                = 25,  // 死亡状態演出
    WeakPoint           = 26,  // 弱点部位
    SkillHit            = 27,  // スキルのみの当たり判定(レーザー)
    Gimmick             = 28,  // ギミック用(弾も透過しない壁などの優先度が高い物)
    PrincessAndPet      = 29,  // 王女、ペット用
    Enemy               = 30,  // 敵及び敵関連
    Player              = 31,  // プレイヤー及びプレイヤー関連
  }

  // リンクするオブジェクトのモード
  public enum LinkMode {
    /// <summary>
    /// Members take implicit values 0 to 16, with CameraTrace at 13 and NodeTraceModelScaleLR at
    /// 16. Unity serializes enum fields as their integer, so inserting a member before the end of
    /// this run would change what saved assets read back.
    /// </summary>
    None = 0,           // 何もリンクしない(OFF時,Exe時は反応なし)
    RootPosition,       // ルートオブジェクトの位置情報(RectTransformは指定しない事)
    RootTrace,          // ルートオブジェクトの位置情報を追従（RectTransformは指定しない事）
    NodePosition,       // ノードオブジェクトの位置情報(RectTransformは指定しない事)
    NodeTrace,          // ノードオブジェクトの位置情報を追従（RectTransformは指定しない事）
    CenterPosition,     // ルートとノードの間の位置情報(RectTransformは指定しない事)
    CenterTrace,        // ルートとノードの間の位置情報を追従（RectTransformは指定しない事）
    RootPositionLR,     // ルートオブジェクトの位置情報+位置計算（左右計算）
    RootTraceLR,        // ルートオブジェクトの位置情報を追従+位置計算（左右計算）
    NodePositionLR,     // ノードオブジェクトの位置情報(RectTransformは指定しない事)+位置計算（左右計算）
    NodeTraceLR,        // ノードオブジェクトの位置情報を追従+位置計算（左右計算）
    CenterPositionLR,   // ルートとノードの間の位置情報(RectTransformは指定しない事)+位置計算（左右計算）
    CenterTraceLR,      // ルートとノードの間の位置情報を追従+位置計算（左右計算）
    CameraTrace,        // カメラ位置情報
    RootTraceModelScale,  //ルートオブジェクトの位置情報を追従+モデルサイズ計算
    NodeTraceModelScale,  //ノードオブジェクトの位置情報を追従+モデルサイズ計算
    NodeTraceModelScaleLR,//ノードオブジェクトの位置情報を追従+モデルサイズ計算+位置計算（左右計算）
    // スキル情報から算出するパターン
    RootPositionSkillScale = 200, // ルートオブジェクトの位置情報(RectTransformは指定しない事)
    RootTraceSkillScale,          // ルートオブジェクトの位置情報を追従（RectTransformは指定しない事）
    NodePositionSkillScale,       // ノードオブジェクトの位置情報(RectTransformは指定しない事)
    NodeTraceSkillScale,          // ノードオブジェクトの位置情報を追従（RectTransformは指定しない事）
    CenterPositionSkillScale,     // ルートとノードの間の位置情報(RectTransformは指定しない事)
    CenterTraceSkillScale,        // ルートとノードの間の位置情報を追従（RectTransformは指定しない事）
    MyTrace = 300,                // 自身から自身を指定して追従（RectTransformは指定しない事）
  }

  public enum LoginBonusNotificationType {
    /// <summary>
    /// Values are implicit, running from PREMIUM 0 to SUPPORTER 3.
    /// </summary>
    PREMIUM,
    CHALLENGE,
    UPGRADE,
    SUPPORTER,
  }

  public enum MaxTreasureChallengeCount {
    /// <summary>
    /// One member used as a named constant. Code must cast it, as
    /// (int)MaxTreasureChallengeCount.VAL, to get 7.
    /// </summary>
    VAL = 7,
  }

  public enum LanguageType {
    /// <summary>
    /// MAX is 6, one past CHINA2 at 5, the usual count sentinel. An array sized by (int)MAX has
    /// slots 0–5, and slot 0 belongs to NONE.
    /// </summary>
    NONE = 0,
    JPN,
    ENG,
    KR,
    CHINA1,
    CHINA2,
    MAX
  }

  // ミッションの種類
  public enum Mission {
    /// <summary>
    /// The missions start at 1000 rather than 0, so no Mission member equals the default zero
    /// value.
    /// </summary>
    StageClear  = 1000, // ステージクリア
    ShotCount   = 1001, // ショット数
    GetCoin     = 1002, // コイン
  }

  // モデル、UI、エフェクトのサイズタイプ
  public enum ModelSizeType {
    /// <summary>
    /// Small takes 0, so a ModelSizeType field that was never set reads as Small.
    /// </summary>
    Small,
    Middle,
    Large,
  }

  // ノードカテゴリー
  public enum NodeCategory {
    /// <summary>
    /// Root takes 0 and Category1 to Category5 take 1–5, so the category number equals its suffix.
    /// </summary>
    Root,   // （組み込み）ルート
    Category1,
    Category2,
    Category3,
    Category4,
    Category5,
  }

  // 攻撃対象選択の種類
  public enum PointType {
    /// <summary>
    /// The values are implicit: TargetPoint 0, NormalDamagePoint 1, WeakDamagePoint 2.
    /// </summary>
    TargetPoint,      // ターゲットポイント(targetPoint)
    NormalDamagePoint,// 通常ダメージアニメの付くポイント(normalDamagePoint)
    WeakDamagePoint,  // 弱点ダメージアニメの付くポイント(weakDamagePoint)
  }

  // 経験値プールの種類
  public enum PoolEXPType {
    /// <summary>
    /// The values are implicit, from WEAPON 0 to GOODS 3. The matching PrincessDressSubPowType
    /// members are these plus one.
    /// </summary>
    WEAPON,     // 武器経験値
    ACCSE,      // ネオパレット経験値
    DRESS,      // コスチューム経験値
    GOODS,      // グッズ経験値(キングの王冠
  }

  public enum PowerUpType {
    /// <summary>
    /// Values are implicit, from Donuts 0 to ContinueMax 6, so new members belong at the end.
    /// </summary>
    Donuts,
    NextWave,
    Continue,
    Transform,
    Recovery,
    PrincessOrder,
    ContinueMax,
  }

  public enum PrincessDressSubPowType {
    NONE                          = 0,
    /// <summary>
    /// WEAPON_EXP_BALL_UP to GOODS_EXP_BALL_UP (1–4) follow the PoolEXPType order shifted by one;
    /// WEAPON 0 maps to 1 and GOODS 3 maps to 4. EX_BOSS_UP jumps to 11, leaving 5–10 unused.
    /// </summary>
    WEAPON_EXP_BALL_UP            = 1,
    ACCSE_EXP_BALL_UP             = 2,
    DRESS_EXP_BALL_UP             = 3,
    GOODS_EXP_BALL_UP             = 4,
    EX_BOSS_UP                    = 11,
  }

  public enum RefiningItemType {
    /// <summary>
    /// The explicit values 0, 1 and 2 follow declaration order.
    /// </summary>
    Suppoter_Upgrade = 0, // サポーター育成
    Item_Upgrade     = 1, // アイテム育成
    EXP_Grant        = 2, // 経験値付与
  }

  public enum STAGE_PHASE {
    /// <summary>
    /// Phases are explicit and contiguous from 0 to 47, so the next free value is 48. Each number
    /// identifies one phase and has no ordering meaning beyond that.
    /// </summary>
    NONE                   = 0,
    INIT_API               = 1,
    SELECT_STAGE           = 2,
    DRAW_LIMIT_USED        = 3,
    EVENT_STAGE_LIST       = 4,
    STAGE_SELECT_LIST      = 5,
    OPEN_HELP              = 6,
    RANK_LIST              = 7,
    NEED_COIN              = 8,
    SELECT_BACKER          = 9,
    PARTY_INFO             = 10,
    LOGIN_BONUS            = 11,
    REQUEST_COUNT          = 12,
    NEW_INFO_NUM           = 13,
    FRIEND_REQUEST         = 14,
    WRITE_REVIEW           = 15,
    COLLABORATION          = 16,
    GET_FREE_TICKET        = 17,
    GET_RED_TICKET         = 18,
    FIRST_BILLING_INFO     = 19,
    PREMIUM_SLOT_LIMIT     = 20,
    OPEN_RANK6             = 21,
    OPEN_RANK11            = 22,
    TICKET_TUTORIAL        = 23,
    OPEN_STAGE             = 24,
    ACHIEVEMENT_CLEAR      = 25,
    ITEM_MIXED_APPEAL      = 26,
    GENERIC_MESSAGE        = 27,
    LIMIT_STAGE_CHECK      = 28,
    RECIPE_LIST            = 29,
    ITEMMASTER_NOTICE      = 30,
    ENJOY_SLOT_POPUP       = 31,
    EVENT_ICON_HELP        = 32,
    ACHIEVEMENT_WITH_STAGE = 33,
    SPECIAL_RAID_HELP      = 34,
    GRANT_EXP_HELP         = 35,
    SEARCH_END             = 36,
    LATEST_INFO_DISPLAY    = 37,
    AD_DISPLAY             = 38,
    DROP_ITEM_WITH_STAGE   = 39,
    TC_LIST_POPUP          = 40,
    OPEN_EVENT_STAGE_RANK  = 41,
    TARGET_ITEM_ROOT       = 42,
    MENU_OPEN              = 43,
    TUTORIAL_DRAW          = 44,
    SCENE_MOVE             = 45,
    ADD_SCENE              = 46,
    GOTO_BATTLE            = 47,
  }

  public enum SaveDataDebugType {
    /// <summary>
    /// NONE takes 0, so an unset field means no debug save action.
    /// </summary>
    NONE     = 0,
    ALLCLEAR = 1,
    ALLERASE = 2,
    CUSTOM   = 3,
  }

  public enum ScreenRotationType {
    /// <summary>
    /// Auto takes 0 and is the default for an unset field.
    /// </summary>
    Auto            = 0,
    Horizontal_Lock = 1,
    Vertical_Lock   = 2,
  }

  // ルーレットの当たり度合い
  public enum ShotRouletteResult {
    /// <summary>
    /// Values rise with declaration order: Normal 0, Good 1, Excellent 2.
    /// </summary>
    Normal,
    Good,
    Excellent,
  }

  // スキルプレビューの表示用フラグ
  public enum SkillPreviewType {
    /// <summary>
    /// NONE takes 0 and the preview kinds take 1 to 10 implicitly, so new kinds belong after
    /// CHARACTER.
    /// </summary>
    NONE = 0,
    PREVIEW_TEST,            // デバッグ用のプレビュー
    COLLECTION,              // キャラクターPIC図鑑
    STATUS,                  // 武器詳細
    ITEM_EQUIP_SKILL_UP_GRADE,// スキル習得アイテム装備による上位スキル解禁プレビュー
    NEW_ITEM_GET,            // 新規カード獲得プレビュー
    NPC_UPGRADE,             // NPC強化
    RANKING_FRIEND_STATUS,   // ランキングとフレンドの詳細(フレンドはNPCか所持プレイヤーのみ)
    LEARN_FRAME,             // 設定画面からくる装飾枠の詳細
    SHOP_HIRE,               // ショップからくる購入カードの詳細
    CHARACTER,               // キャラクター詳細
  }

  // スキルの効果識別ID
  public enum SkillType {
    /// <summary>
    /// Attack is explicitly 0 and Heal follows as 1.
    /// </summary>
    Attack = 0,   // 攻撃
    Heal,         // 回復
  }

  public enum SpecialRaidStageID {
    /// <summary>
    /// One member used as a named constant, 999, read through an int cast.
    /// </summary>
    VAL = 999,
  }

  public enum SpecialUpgradeStone {
    /// <summary>
    /// zero is 100, the same number as ItemCategory.MAGIC_STONE, and one is 199, the same as
    /// ItemCategory.MAGIC_EVENT_STONE.
    /// </summary>
    zero = 100,
    one  = 199,
  }

  public enum StageItem {
    /// <summary>
    /// The values are implicit, from None 0 to AreaRemoveBuffPermanentDefenceUp 15. For example,
    /// Revive is 7 and AreaGuard100 is 11.
    /// </summary>
    None,
    SweetsItem,                  // スイーツ
    HeartItem,                   // ハート
    DeadHeartItem,               // 死徒ハート
    BigHeartItem,                // デカハート
    Shield,                      // バリア
    ChangeAttribute,             // 攻撃属性チェンジ
    Revive,                      // 復活
    AreaRecovery100,             // 全体回復100％
    AreaRecovery50,              // 全体回復50％
    AreaRecovery25,              // 全体回復25％
    AreaGuard100,                // 全体防御力上昇100％
    AreaGuard50,                 // 全体防御力上昇50％
    AreaGuard25,                 // 全体防御力上昇25％
    AreaRemoveBuffPermanentAttackUp, // 全体デバフ:永続リジェクト攻撃力アップ
    AreaRemoveBuffPermanentDefenceUp, // 全体デバフ:永続リジェクト防御力アップ
  }

  public enum StageCoin {
    /// <summary>
    /// Each collected form has its own value rather than a fixed offset. TypeA 1 pairs with GetA
    /// 10, TypeB 2 with GetB 11, and Tiara 20 with GetTiara 21.
    /// </summary>
    None  = 0, // 入手できない
    TypeA = 1, // ドーナツA
    TypeB = 2, // ドーナツB
    GetA  = 10, // ドーナツAゲット
    GetB  = 11, // ドーナツBゲット
    Tiara = 20, // ティアラ
    GetTiara = 21, // ティアラゲット
  }

  public enum StageCategory {
    /// <summary>
    /// Normal stages occupy 1–7, treasure stages 20–89, and TiareShip is the single value 90.
    /// </summary>
    NormalStageMin    = 1, // 通常ステージ開始位置
    NormalStageMax    = 7, // 通常ステージ終了位置
    // 宝箱ステージ
    TreasureShipMin   = 20, // 隠し宝箱ステージ開始位置
    /// <summary>
    /// 70 lies inside 20–89, so a stage that passes a test against TreasureShipMinOld and
    /// TreasureShipMax also passes one against TreasureShipMin and TreasureShipMax.
    /// </summary>
    TreasureShipMinOld = 70, // 隠し宝箱ステージ開始位置(サーバー仕様により、後から追加されたベステージが30台)
    TreasureShipMax   = 89, // 隠し宝箱ステージ終了位置
    // エクストラステージ
    TiareShip         = 90, // ティーアドロップステージ(イベント限定ステージ用)
  }

  // ダメージの種類
  public enum PercentDamageType {
    /// <summary>
    /// Only MaxHP is explicit. The rest follow it: NowHP 1, Dead 2, HP1 3, Constant 4.
    /// </summary>
    MaxHP = 0, // 最大HPの割合分
    NowHP,     // 現在HPの割合分
    Dead,      // 絶対死

    HP1,       // 現在の体力を1にする
    Constant,  // 固定値
  }

  public enum StunRegist {
    /// <summary>
    /// The values are explicit and contiguous from 0 to 8.
    /// </summary>
    Zako     = 0, // ザコ
    ZakoBoss = 1, // 中ボス
    ZakoRare = 2, // レアな雑魚
    Boss     = 3, // ボス
    RareBoss = 4, // レアな中ボス
    MVPBoss  = 5, // MVPボス
    ExBoss   = 6, // EXボス
    TreasureBox = 7, // 消失アイテム

    RaidBoss = 8, // レイドボス
  }

  public enum TerminalType {
    /// <summary>
    /// MAX is 5, one past NaCl at 4, and serves as the member count including NONE.
    /// </summary>
    NONE    = 0,
    iPhone,
    Android,
    WebPlayer,
    NaCl,
    MAX
  };

  // タッチ状態を設定
  public enum TouchType {
    /// <summary>
    /// Down is 0 and Up is 1.
    /// </summary>
    Down = 0,  // タッチ開始
    Up,        // タッチ終了
  };

  public enum TransformAvatarType {
    /// <summary>
    /// Owner is 0, so an unset field reads as Owner.
    /// </summary>
    Owner     = 0,
    Transform = 1,
  }

  public enum TreasureChallengType {
    /// <summary>
    /// The values 3000 and 3001 start far above 0, so neither equals an unset field.
    /// </summary>
    NewUser         = 3000,
    LimitedTimeOffer= 3001,
  }

  // 汎用チュートリアルの種類
  public enum TutorialsType2  {
    /// <summary>
    /// Max is 31, two above the last named value, 29, so 30 has no member.
    /// </summary>
    None             = 0,
    StartTutorial    = 1, // スタートチュートリアル
    Battle1_2        = 2, // △、×、↓→ﾎﾞﾀﾝ
    Battle1_3        = 3, // (テクニカル提案) ブキ変えボタン
    SlotRun          = 4, // スロット
    EquipChange     = 5, // 武器・装飾品の装備変更
    FinishTutorial   = 6, // スタートチュートリアル完了

    MemberUpgrade    = 7, // メンバーの強化（L15→L16）
    SkillUpgrade     = 8, // スキルアップ 防御力UPEXの習得
    ItemUpgrade      = 9, // アイテム強化
    ItemMixed        = 10,// アイテム昇華 アップルジュース⇒超アップルジュース
    MemberEquip      = 11,// 武器・装飾品の装備変更(兼)アイテム強化 アップルジュース⇒超アップルジュース (武器装飾品変更と同じ処理)

    TechnicalBattle  = 12,// テクニカルレイドの強制開始
    BattleLose       = 13,// テクニカルレイド敗北直後
    BuyTicket        = 14,// テクニカルショップ
    TechnicalInBattle= 15,// テクニカルレイド開始直後
    ExtraInBattle    = 16,// PT3枠目キャラ変更チュートリアル

    ScoreAttackInBattle  = 17,// スコアアタック選択後、戦闘開始直前　スタートボタン押させたい

    Supporter        = 18,// サポーター説明

    Transmigration   = 19,// 転生チュートリアル
    SupporterUpGrade = 20,// サポーター強化チュートリアル

    HunterPreviewStage = 21,// 24章のプレビュー機能が出るようになったよう

    EXPPool = 22,// 経験値プールのチュートリアル

    LupinStage1 = 23,// ルパステージチュートリアル1
    LupinStage2 = 24,// ルパステージチュートリアル2
    LupinStage3 = 25,// ルパステージチュートリアル3

		SearchSupporter = 26,// 配置型メモリサポーター追加ヘルプ
    MemberPlusOneGet = 27, // プレイヤー枠を増やすチュートリアル（入手編）
    MemberPlusOne = 28, // プレイヤー枠を増やすチュートリアル（＋ボタン押下）
    GrantExpHelp = 29, // [Manual] レアリティを上げるヘルプ
    Max = 31,
  }

  public enum UltimateScoreRank {
    /// <summary>
    /// RankS is 0 and RankC is 3, so a better rank has a smaller value. RankNone at 999 sorts after
    /// all of them.
    /// </summary>
    RankS,
    RankA,
    RankB,
    RankC,
    RankNone = 999,
  }

  // ユニット特性
  public enum UnitFeature {
    /// <summary>
    /// Every value after None is a distinct power of two, from 1 (2^0) to 8388608 (2^23), so
    /// features combine with | and are tested with &amp;. For example, Flying | Enemy = 4 + 131072
    /// = 131076. There is no Flags attribute, so ToString of such a combination prints 131076
    /// rather than the names. The next free bit is 16777216.
    /// </summary>
    None                  = 0,
    Undead                = 1, // アンデットフラグ (早見表に該当データ無し)
    HideFromSearch        = 2, // 索敵をすり抜ける (突撃(開始位置指定１))
    Flying                = 4, // 空を飛んでいる (蠢く何か)
    MagicaMajo            = 8, // ほむほむ高速移動時のみのフラグ(サバト配置)
    InvalidInstantDeath   = 16,// 新仕様の即死を無効にする(即死を核に持つ敵　と陽司)
    InvalidBadStatus      = 32,// 状態異常無効
    InvalidReflectDamage  = 64,// 反射ダメージを受けない
    HatsuneTreasureChest  =128, // 初音ミク専用は箱
    PriorityHit           =256,// マジカルミライ用　常に最初に敵に当たる。突っ込んで探し回って）
    Female                =512, // 女
    Male                  =1024,// 男
    FairyTailNPC          =2048, // フェアリーテイル別NPCバトル用(覚醒バトル)
    FairyTailAcnologia    =4096, // フェアリーテイル別NPCバトル用(王都強襲戦バトル)
    SevenSinRedDemon      =8192, // セブンスシン別NPCバトル用
    Player                =16384, // プレイヤー
    Friend                =32768, // フレンド(他人,NPC)
    Npc                   =65536, // NPC
    Enemy                 =131072, // 敵
    Gimmick               =262144, // ギミック
    Preview               =524288, // プレビューユニット
    Chromium              =1048576, // クロミウム(テクニカルレイドのクロミウム専用配置)
    EvaAngel              =2097152, // EVAエンジェル(EVAコラボバトル用)
    OneMoreAttack         =4194304,
    MagiYorishiro         =8388608, // マギタイツコラボバトルでのみ使用するファヌムのよりしろ
  }

  // ユニットのタイプ
  public enum UnitType {
    /// <summary>
    /// The values are implicit: Princess 1, Player 2, and so on up to Pet 14. UnitType.Player (2)
    /// and UnitFeature.Player (16384) share a name but not a value, so one cannot be cast to the
    /// other.
    /// </summary>
    None = 0,

    Princess,      // 王女
    Player,        // プレイヤー
    Enemy,         // 敵
    Parts,         // パーツ
    Gimmick,       // 森のオブジェ
    Npc,           // キャチパレNPC
    Coin,          // コイン
    Bullet,        // 弾の管理（ユニットとして扱われない)
    Item,          // アイテム
    Supporter,     // サポーター（キャラユニットを使用した物)-> EternalEffect　を主に使用(新サポーター)
    CopyAvatar,    // サポーター（キャラユニットをコピーした物）
    Summon,        // 召喚キャラ.
    VictoryGuest,  //勝利時に出るキャラ
    Pet,           // ペット　
  };

  // バトル中に表示するアイコン
  public enum WorldMapEventBuffIconType {
    /// <summary>
    /// These values do not line up with WorldMapEventBuffLargeCategory. Drops here take five
    /// members (gold to rainbow, 1–5), where that enum has one Drop (1). So exp is 6 against Exp 2,
    /// and keri_wait is 13 against 9, and a direct cast between the two enums does not map names to
    /// names.
    /// </summary>
    none,
    gold,
    jewel,
    platinum,
    material,
    rainbow,
    exp,
    cost,
    crown,
    ex_battle,
    other     ,
    technical_1,
    technical_2,
    keri_wait, //カット　skipJokeBatch:Timeオーバーのまま戦闘継続するバトル中に演出カットに有利なバフがあった時/20210315
    max,
  }
  // バトル中バフの大分類
  public enum WorldMapEventBuffLargeCategory {
    /// <summary>
    /// Max is 10 here while max in the icon enum is 14, so arrays sized by one do not fit the
    /// other.
    /// </summary>
    None,
    Drop,   // ドロップ増加
    Exp,    // 経験値
    Cost,   // 消費軽減
    Crown, // 王冠魔法石
    EX_Battle,  // EXバトル
    Other,  // その他
    technical_1,  // テクニカルレイド1
    technical_2,  // テクニカルレイド2
    keri_wait,  //カット　skipJokeBatch:Timeオーバーのまま戦闘継続するバトル中に演出カットに有利なバフがあった時/20210315
    Max,
  }

}

namespace QuataTec {

  public enum ResultType {
    /// <summary>
    /// ResultTypeNum is 4, one past princeAcce at 3, and serves as the count of result kinds.
    /// </summary>
    weapon = 0,
    acce = 1,
    prince = 2,
    princeAcce = 3,
    ResultTypeNum = 4,
  };
  
  //ドロップしたアイテムから取る
  public enum TreasureType {
    /// <summary>
    /// none is -1, but a TreasureType field that was never set holds 0, which is cheap, not none.
    /// </summary>
    cheap = 0,
    normal = 1,
    rich = 2,
    rainbow = 3,
    thief = 4,
    jewel = 5,
    platinum = 6,
    ragBag = 7,
    none = -1
  }
}

namespace MelleRex {  
  public enum animationTye {
    /// <summary>
    /// levelUp is 0 and master is 1.
    /// </summary>
    levelUp,
    master,
  };
}

namespace GalreBex {
  public enum ConnectType {
    /// <summary>
    /// Every member is implicit, from NonData 0 through Login 2 to GetLimitRankingDataFriend 81.
    /// Adding a member anywhere but the end renumbers each request after it.
    /// </summary>
    NonData                         ,
    SlotCheck                       ,
    Login                           ,
    GetStartGameData                ,
    ReGetStartGameData              ,
    GetStageInfo                    ,
    GetStageDetail                  ,
    PostMutualFollower              ,
    PostFaceBookFriend              ,
    GetMutualFollower               ,
    GetFaceBookFriend               ,
    SearchFriendcd                  ,
    FriendRequest                   ,
    GetHelperList                   ,
    BattlePlanning                  ,
    BattleRecovery                  ,
    BattleResult                    ,
    GetNewsList                     ,
    ApprovalFriendRequest           ,
    ChangeUserEquip                 ,
    HireNPC                         ,
    LevelUPNPC                      ,
    LearnSkill                      ,
    GetRankingOverAll               ,
    GetRankingOverAllFriendList     ,
    GetRankingMVP                   ,
    GetRankingMVPFriendList         ,
    GetRankingMVPBonus              ,
    GetUserStatus                   ,
    SellItem                        ,
    GetFriendList                   ,
    GetUpgradeResult                ,
    GetQuestList                    ,
    SlotView                        ,
    SlotRun                         ,
    BuyItemForAndroid               ,
    BuyItemForIos                   ,
    NameChange                      ,
    AdminPopup                      ,
    UserPopup                       ,
    TakeoverView                    ,
    TakeoverRun                     ,
    PostFriendGift                  ,
    SNSPopup                        ,
    BattleContinue                  ,
    BattleAbort                     ,
    GetBanner                       ,
    ReViewWrote                     ,
    WorldMap                        ,
    GetTicketData                   ,
    UrlSchemePresent                ,
    PurchaseHistory                 ,
    Ticker                          ,
    Tips                            ,
    GetUserDeck                     ,
    ChangeCurrentDeck               ,
    ChangeNPCFormation              ,
    CheckTicketBonusCampaign        ,
    CharacterMovie                  ,
    GetAchievementList              ,
    GetMixedResult                  ,
    AchievementClear                ,
    GetEventStageLocalNotification  ,
    GetPurchaseCampain              ,
    TakeoverViewForTitle            ,
    ExtensionDeck                   ,
    StartSearch                     ,
    ResultSearch                    ,
    GetSearchInfo                   ,
    EvolutionSupporter              ,
    CasinoInfo                      ,
    CasinoSlotPlanning              ,
    CasinoSlotResult                ,
    CasinoPurchase                  ,
    CasinoPurchaseInfo              ,
    CasinoPrizeExchange             ,
    CasinoPrizeExchangeInfo         ,
    GetNumberOfAchievement          ,
    MemberPlusOne                   ,
    GetServerTime                   ,
    GetLimitRankingDataAll          ,
    GetLimitRankingDataFriend       ,
  }
  public enum ErrorCode {
    /// <summary>
    /// Server codes sit near 10000000, database codes at 20000001–20000004, and codes near 99999999
    /// stand for local network conditions. The largest value is well within int range. Casting an
    /// unlisted server number gives an unnamed value, so a switch over these codes needs a default
    /// branch.
    /// </summary>
    s_OK                         = 0,
    e_SessionError               = 10000003,
    e_UserNameError              = 10000005,
    e_SessionFailed              = 10000006,
    e_VersionError               = 10000023,
    e_CheetToken                 = 10000026,
    e_CheetTime                  = 10000027,
    e_CheetItem                  = 10000028,
    e_CheetCoin                  = 10000030,
    e_AlreadyFriend              = 10000031,
    e_NotFriendCode              = 10000036,
    e_AndroidSignatureError      = 10000049,
    e_iPhoneSignatureError       = 10000050,
    e_ServerBusy                 = 10000057, // サーバー混雑エラー
    e_CheckSumError              = 10000058,
    e_OTTError                   = 10000059,
    e_Maintenance                = 10000060,
    e_FriendError                = 10000062,
    e_ReViewError                = 10000069,
    e_BattleTokenError           = 10000070,
    e_AllLogOut                  = 10000071,
    e_BanError                   = 10000072,
    e_MyFriendMax                = 10000073,
    e_TargetFriendMax            = 10000074,
    e_CheetTicket                = 10000077,
    e_CheetKeriCnt               = 10000079,
    e_SlotIdError                = 10000083,
    e_CostOffError               = 10000086,
    e_CampaignEndError           = 10000087,
    e_PushedFlgEndError          = 10000088,
    e_NotAllowNPCEquipCategory   = 10000089, //NPC装備と装備情報のカテゴリが違う
    e_NotAllowNPCEquipUserLV     = 10000090, //NPC装備に対する解放Lvが足りない
    e_BattleRatioUpdatedError    = 10000091,// 遊ぶ過程選択時に報酬倍率が更新された
    e_LevelUpRatioUpdatedError   = 10000092, // レベル強化の倍率が更新された
    e_GMToolDebugError           = 10000095,
    /// <summary>
    /// These two are e_CheckSumError's 10000058 plus 1,000,000 and plus 2,000,000, so they share
    /// its low digits but are distinct values.
    /// </summary>
    e_ClientCheckSumError        = 11000058,// 遊ぶ過程のみ　強制マスタ更新
    e_ClientbeforeCheckSumError  = 12000058,// 遊ぶ過程のみ　タイトルで強制マスタ更新
    e_RequireResetTutorialData   = 10000099,// チュートリアルのデータをクライアントの持っていたデータを・・・
    e_CommunicationErrorBilling  = 10000100,// 課金に関する通信エラーでこれが起きるとポップアップ出して気合で修正
    e_ErrorWhenPRODUCT_IDNot     = 10000101,// まずない
    e_DuplicationErrorORDER_ID   = 10000102,    // 二重購入エラー
    e_SlotStopError              = 10000103,
    e_ExtensionDeckTicketNumError= 10000105,    // 所持していない探索チケットを選択
    e_APIStopResistError         = 10000112,    // 特定APIで利用するリストに負荷がかかっていたためエラーを無効化し、無軌限の再接続を回避。
    e_CasinoTokenError           = 10000114,    // カジノプレイ関連ティーア試行中
    e_CasinoNoDataFound          = 10000115,    // カジノデータの重複が見つからなかった.
    e_LimitRankingNoCacheError   = 10000118,    // 期間限定ランキング: キャッシュ・レコード見つからず

    e_DB_Search_Error            = 20000001,
    e_DB_Add_Error               = 20000002,
    e_DB_Modify_Error            = 20000003,
    e_DB_Deleate_Error           = 20000004,
    /// <summary>
    /// The local codes take 99999994, 99999995 and 99999997–99999999; 99999996 has no member.
    /// </summary>
    e_DNSException               = 99999994, // DNS接続エラー
    e_NetException               = 99999995,// MissingMethodException
    e_TimeOut                    = 99999997,  // contentsServerCommunicationsでTimeOut時
    e_NetWorkNone                = 99999998, // Application.InternetReachability.NotReachableや空文字
    e_NetWorkError               = 99999999,  // WebExceptionの場合 (Timeout,DNS以外の不明も。。
  }

}

namespace SRDebugger {
  /// <summary>
  /// A single bool reports whether an action finished successfully.
  /// </summary>
  public delegate void ActionCompleteCallback(bool success);

  /// <summary>
  /// Top is explicitly 0 and Bottom 1.
  /// </summary>
  public enum ConsoleAlignment {
    Top = 0,
    Bottom = 1,
  }
  public enum DefaultTabs {
    /// <summary>
    /// The tab values are explicit, 0 to 4.
    /// </summary>
    SystemInformation = 0,
    Options = 1,
    Console = 2,
    Profiler = 3,
    BugReporter = 4,
  }

  /// <summary>
  /// A const string is copied into each assembly that reads it at compile time, so a change only
  /// appears in callers after they are rebuilt.
  /// </summary>
  public static class VersionInfo {
    public const string Version = "1.4.9";
  }

  /// <summary>
  /// isVisible carries the new visibility after a change.
  /// </summary>
  public delegate void VisibilityChangedDelegate(bool isVisible);
}

namespace SRDebugger.Services {

  /// <summary>
  /// Bug reporting complete callback.
  /// </summary>
  public delegate void BugReportCompleteCallback(bool didSucceed, string errorMessage);

  /// <summary>
  /// Defines the signature for a bug report progress update callback
  /// </summary>
  public delegate void BugReportProgressCallback(float progress);

  /// <summary>
  /// Event Handler signature; called whenever the console has been updated.
  /// </summary>
  public delegate void ConsoleUpdatedEventHandler(IConsoleService console);

  /// <summary>
  /// Bug reporter service.
  /// </summary>
  public interface IBugReportService {
    /// <summary>
    /// progressCallback defaults to null, so callers may leave it out. An implementation must check
    /// it before invoking it, since calling a null delegate throws.
    /// </summary>
    void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler, BugReportProgressCallback progressCallback = null);
  }

  /// <summary>
  /// The Updated event hands the service itself to its handlers, so a handler can read the counts
  /// and entry lists from its argument.
  /// </summary>
  public interface IConsoleService {
    /**
 * Event raised whenever the console is updated/changed
 */
    event ConsoleUpdatedEventHandler Updated;

    /// <summary>
    /// ErrorCount, WarningCount and InfoCount are read-only here; the interface gives no way to set
    /// them.
    /// </summary>
    int ErrorCount {
      get;
    }

    int WarningCount {
      get;
    }

    int InfoCount {
      get;
    }

    /// <summary>
    /// Entries and AllEntries have the same type and are both read-only properties; the interface
    /// does not define how their contents differ.
    /// </summary>
    IList<ConsoleEntry> Entries {
      get;
    }

    IList<ConsoleEntry> AllEntries {
      get;
    }

    void Clear();
  }

  public interface IDebugCameraService {
    /// <summary>
    /// Gets a reference to the active debug camera. Can be null.
    /// </summary>
    UnityEngine.Camera Camera {
      get;
    }

  }
}
