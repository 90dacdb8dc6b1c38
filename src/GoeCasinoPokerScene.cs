using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeCasinoPokerScene : BriterenSceneBase
{
    //-------------------------------------------------------------------
    // 定数定義.
    //-------------------------------------------------------------------
    // ペア数.
    public enum PAIR_COUNT
    {
        PC_NO_PAIR				=  0,	// ノーペア.
        PC_ONE_PAIR				=  1,	// ワンペア.
        PC_TWO_PAIR				=  2,	// ツーペア.
        PC_THREE_OF_A_KIND		=  3,	// スリーカード.
        PC_FULL_HOUSE			=  4,	// フルハウス.
        PC_FOUR_OF_A_KIND		=  6, 	// フォーカード.
        PC_FIVE_OF_A_KIND	=  10, 		// ファイブカード.
    };

    // ゲーム結果.
    public enum POKER_RESULT
    {
        PR_NO_PAIR,				// ノーペア.
        PR_ONE_PAIR,			// ワンペア.
        PR_TWO_PAIR,			// ツーペア.
        PR_THREE_OF_A_KIND,		// スリーカード.
        PR_STRAIGHT,			// ストレート.
        PR_FLUSH,				// フラッシュ.
        PR_FULL_HOUSE,			// フルハウス.
        PR_FOUR_OF_A_KIND,		// フォーカード.
        PR_STRAIGHT_FLUSH,		// ストレートフラッシュ.
        PR_ROYAL_STRAIGHT_FLUSH,// ロイヤルストレートフラッシュ.
        PR_FIVE_OF_A_KIND,		// ファイブカード.
    }
    
    // ポーカーのステート.
    public enum POKER_STATE
    {
        PS_BET,					// ベット.
        PS_DEAL,				// 配る.
        PS_CHANGE,				// カード交換.
        PS_RESULT,				// 結果表示.
        PS_END,					// エンド.
    }

    // カード数.
    private readonly sbyte CARD_NUM = 57;

    // Pokerのアトラス名.
    private readonly string POKER_DEFAULT_ATLAS_NAME = "P_Poker_Default";

    // 結果の掛け金倍率
    private readonly int[] ResultHandRatio = { 0, 2, 3, 5, 7, 8, 10, 12, 15, 20, 25 };

    //-------------------------------------------------------------------
    // インスタンス変数.
    //-------------------------------------------------------------------
    public GameObject sceneBase;
    public GameObject casinoCardPrefab;         // カードのPrefab.
    public GameObject[] objCardPoint;           // カード配る場所(5つ).
    public GoeCasinoPokerGUI gui;               // Poker用のGUI.

    private GoeCasinoPokerCardData[] haveCards = new GoeCasinoPokerCardData[5]; // カード情報(5つ).
    private sbyte[] pickCards = new sbyte[10];                                  // 抽選で出たカードの数字保存用.
    private GoeCasinoPokerCard[] pokerCards = new GoeCasinoPokerCard[5];        // ポーカーカード(5つ).
    private POKER_STATE pokerState;                                             // どのステートか.
    private int pickCardIndex;  // カード抽選数.
    private int changeCardFlag; // カード交換確認用.

    private bool isBonusGame;   // ボーナス中か.
    private int betCoin;        // 掛け金.

    private int[] addJoker = new int[5];    // JOKER抽選数(5個)

    private int haveCoin = 1000000; // 所持金.

    //--------------------------
    // スキル.
    //--------------------------
    public string[] resultSkillAssetPath;           // ダブルアップスキル.
    public BriterenSkillManager2 resultSkillManager;     // スキル管理マネージャ.

    private GameObject atlasObject;                 // アトラス.

    //-------------------------------------------------------------------
    // デリゲートメソッド.
    //-------------------------------------------------------------------
    private void Start()
    {
    }

    public override void SceneInit()
    {
        for (int i = 0; i < haveCards.Length; ++i)
        {
            haveCards[i] = new GoeCasinoPokerCardData();
        }

        gui.SetCoinLabel(haveCoin, false);
        gui.EnableCoinAddLabel(false);
        gui.EnableChangeButton(false);
        gui.EnableChangeLabel(false);
        gui.EnableResultLabel(false);
        gui.EnableBonusGameLabel(false);

        isBonusGame = false;

        StartCoroutine(StartDrawScene());
    }

    public override void SceneRelease()
    {
        BriterenPatchManager.Instance.ReleaseAssetBundleObject(gameObject);
        GoeSceneManager.Instance.FinSceneRelease();
    }

    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
    }

    //-------------------------------------------------------------------
    // カード用メソッド.
    //-------------------------------------------------------------------
    IEnumerator StartDrawScene()
    {
        BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, POKER_DEFAULT_ATLAS_NAME, false);

        while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(gameObject))
        {
            yield return new WaitForSeconds(0.1f);
        }

        CreatePokerCardObject();
        DrawAddScene();

        yield return new WaitForSeconds(0.01f);
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        GameInit();
    }

    /// <summary>Pokerカード作成.</summary>
    void CreatePokerCardObject()
    {
        UIAtlas atlas = null;
        atlasObject = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, POKER_DEFAULT_ATLAS_NAME) as GameObject;
        if (atlasObject)
        {
            atlas = atlasObject.GetComponent<UIAtlas>();
        }

        if (atlas == null)
        {
            Debug.LogError("PokerAtlasError");
            return;
        }

        for (int i = 0; i < 5; ++i)
        {
            GoeCasinoPokerCard pokerCard = InstantiatePokerCard(objCardPoint[i].transform);
            if (pokerCard == null)
            {
                Debug.LogError("PokerCardInstantiateError");
            }
            else
            {
                pokerCard.Init(atlas);
                pokerCards[i] = pokerCard;
            }
        }
    }

    /// <summary>Pokerカード.</summary>
    GoeCasinoPokerCard InstantiatePokerCard(Transform _parent)
    {
        GameObject obj = Instantiate<GameObject>(casinoCardPrefab);
        if (obj == null)
        {
            return null;
        }

        GoeCasinoPokerCard pokerCard = obj.GetComponent<GoeCasinoPokerCard>();
        if (pokerCard == null)
        {
            return null;
        }

        pokerCard.transform.parent = _parent;
        pokerCard.transform.localPosition = Vector3.zero;
        pokerCard.transform.localScale = Vector3.one;

        return pokerCard;
    }

    //-------------------------------------------------------------------
    // ゲーム関連.
    //-------------------------------------------------------------------
    /// <summary>ゲーム初期化.</summary>
    void GameInit()
    {
        ClearAddJoker();

        for (int i = 0; i < pickCards.Length; ++i)
        {
            pickCards[i] = -1;
        }

        pickCardIndex = 0;
        changeCardFlag = 0;
        gui.EnableCoinAddLabel(false);

        if (!isBonusGame)
        {
            betCoin = 0;
            gui.SetBetCoinLabel(0, false);
            gui.EnableBetArrowButton(true);
            gui.EnableMainButton(true);
            gui.EnableBonusGameLabel(false);
            gui.SetMainButtonLabel("BET");
            pokerState = POKER_STATE.PS_BET;
        }
        else
        {
            gui.EnableBonusGameLabel(true);
            gui.EnableMainButton(false);
            AddBonusGameJokerToPickArray();
            StartCoroutine("DealCard");
        }
    }

    /// <summary>コインを掛けて、カードを配る.</summary>
    void CoinBet()
    {
        gui.EnableMainButton(false);
        gui.EnableBetArrowButton(false);

        StartCoroutine("DealCard");
    }

    /// <summary>カード配る.</summary>
    IEnumerator DealCard()
    {
        pokerState = POKER_STATE.PS_DEAL;
        int count = 0;
        for (int i = 0;i < haveCards.Length; ++i)
        {
            // ジョーカーは抜く.
            if (haveCards[i].CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            PickCard(ref haveCards[i]);
            StartCoroutine(pokerCards[i].StartCard(haveCards[i], count));
            count++;
        }
        DebugPrintHaveCard();

        while (true)
        {
            if (!IsCardPerform())
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        gui.EnableMainButton(true);
        gui.SetMainButtonLabel("勝負");

        gui.EnableChangeButton(true);
        gui.EnableChangeLabel(true);
        gui.SetChangeLabel("残す");
        gui.SetChangeLabelColor(Color.white);
        pokerState = POKER_STATE.PS_CHANGE;
        yield return 0;
    }

    /// <summary>カード変更.</summary>
    IEnumerator CardChange()
    {
        gui.EnableMainButton(false);
        gui.EnableChangeButton(false);
        gui.EnableChangeLabel(false);
        
        while (true)
        {
            if (!IsCardPerform())
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        int changeCount = 0;
        for (int i = 0; i < haveCards.Length; ++i)
        {
            if (!IsChangeCardIndex(i))
            {
                continue;
            }

            PickCard(ref haveCards[i]);
            StartCoroutine(pokerCards[i].ChangeCard(haveCards[i], changeCount));
            changeCount++;
        }

        while (true)
        {
            if (!IsCardPerform())
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        pokerState = POKER_STATE.PS_RESULT;
        StartCoroutine("Result");
    }

    /// <summary>結果.</summary>
    IEnumerator Result()
    {
        yield return new WaitForSeconds(0.5f);

        DebugPrintHaveCard();

        POKER_RESULT result = JudgeHand();

        gui.EnableResultLabel(true);
        gui.SetResultLabel(GetResultText(result));
        PerformResultEffect(result);

        yield return new WaitForSeconds(2.0f);
        gui.EnableResultLabel(false);

        ReflectionResultCoin(result);

        gui.EnableMainButton(true);

        if (IsAddJokerInHaveCard())
        {
            gui.SetMainButtonLabel("ボーナスゲームへ");
            isBonusGame = true;
        }
        else
        {
            gui.SetMainButtonLabel("次のゲームへ");
            isBonusGame = false;
        }

        pokerState = POKER_STATE.PS_END;
    }

    /// <summary>ゲーム終了.</summary>
    IEnumerator GameEnd()
    {
        pokerState = POKER_STATE.PS_DEAL;
        Debug.Log("GameEnd " + isBonusGame);
        if (isBonusGame)
        {
            int count = 0;
            for (int i = 0; i < haveCards.Length; ++i)
            {
                // ジョーカーは抜く.
                if (haveCards[i].CardMark == POKER_CARD_MARK.PCM_JOKER)
                {
                    continue;
                }

                haveCards[i].CardMark = POKER_CARD_MARK.PCM_NONE;
                haveCards[i].Number = 0;
                StartCoroutine(pokerCards[i].EndCard(count));
                count++;
            }
        }
        else
        {
            for (int i = 0; i < haveCards.Length; ++i)
            {
                haveCards[i].CardMark = POKER_CARD_MARK.PCM_NONE;
                haveCards[i].Number = 0;
                StartCoroutine(pokerCards[i].EndCard(i));
            }
        }

        while (true)
        {
            if (!IsCardPerform())
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        GameInit();
    }

    //-------------------------------------------------------------------
    // 汎用.
    //-------------------------------------------------------------------
    /// <summary>カード判定.</summary>
    bool IsCardPerform()
    {
        for (int i = 0; i < haveCards.Length; ++i)
        {
            if (pokerCards[i].IsAnimation)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>カード抽出.</summary>
    void PickCard(ref GoeCasinoPokerCardData _cardData)
    {
        sbyte num = GetPickNumber();

        pickCards[pickCardIndex] = num;
        pickCardIndex++;

        ConvertNumberToCardData(num, ref _cardData);
    }

    /// <summary>カードの数字取得.</summary>
    sbyte GetPickNumber()
    {
        sbyte num = -1;
        do
        {
            num = (sbyte)(UnityEngine.Random.Range(0, CARD_NUM));
        }
        while (IsPickNumber(num));

        return num;
    }

    /// <summary>カードの数字取得.</summary>
    bool IsPickNumber(sbyte _num)
    {
        for (int i = 0; i < pickCardIndex; ++i)
        {
            if (pickCards[i] == -1)
            {
                return false;
            }
            else if (pickCards[i] == _num)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>カードの数字をカードデータに変換.</summary>
    void ConvertNumberToCardData(sbyte _num, ref GoeCasinoPokerCardData _cardData)
    {
        if (0 <= _num && _num <= 12)
        {
            _cardData.CardMark = POKER_CARD_MARK.PCM_CLUBS;
            _cardData.Number = _num + 1;
        }
        else if (13 <= _num && _num <= 25)
        {
            _cardData.CardMark = POKER_CARD_MARK.PCM_DIAMONDS;
            _cardData.Number = _num - 13 + 1;
        }
        else if (26 <= _num && _num <= 38)
        {
            _cardData.CardMark = POKER_CARD_MARK.PCM_HEARTS;
            _cardData.Number = _num - 26 + 1;
        }
        else if (39 <= _num && _num <= 51)
        {
            _cardData.CardMark = POKER_CARD_MARK.PCM_SPADES;
            _cardData.Number = _num - 39 + 1;
        }
        else if (52 <= _num && _num <= 56)
        {
            _cardData.CardMark = POKER_CARD_MARK.PCM_JOKER;
            _cardData.Number = _num - 52 + 1;

            AddJokerNumber(_cardData.Number);
        }
        else
        {
            Debug.LogError("NumberError");
        }
    }

    /// <summary>変更カードの指定.</summary>
    void SetChangeCardIndex(int _index, bool _on)
    {
        if (_on)
        {
            changeCardFlag |= 1 << (_index & 31);
        }
        else
        {
            changeCardFlag &= ~(1 << (_index & 31));
        }
    }

    /// <summary>変更カードのIndex判定.</summary>
    bool IsChangeCardIndex(int _index)
    {
        return ((changeCardFlag & (1 << _index)) != 0);
    }

    //-------------------------------------------------------------------
    // タップイベント.
    //-------------------------------------------------------------------
    /// <summary>メイン押し.</summary>
    void TapMainButton()
    {
        switch (pokerState)
        {
            case POKER_STATE.PS_BET:
                CoinBet();
                break;
            case POKER_STATE.PS_CHANGE:
                StartCoroutine("CardChange");
                break;
            case POKER_STATE.PS_END:
                StartCoroutine("GameEnd");
                break;
        }
    }

    /// <summary>コインの減らす.</summary>
    void TapArrowButtonL()
    {
        betCoin -= 100;
        if (betCoin < 0)
        {
            betCoin = 0;
        }
        gui.SetBetCoinLabel(betCoin, false);
    }

    /// <summary>コインの増やす.</summary>
    void TapArrowButtonR()
    {
        betCoin += 100;
        if (haveCoin < betCoin)
        {
            betCoin = haveCoin;
        }
        gui.SetBetCoinLabel(betCoin, false);
    }

    /// <summary>カードを押した（1枚目）.</summary>
    void TapCard1()
    {
        TapCard(0);
    }

    /// <summary>カードを押した（2枚目）.</summary>
    void TapCard2()
    {
        TapCard(1);
    }

    /// <summary>カードを押した（3枚目）.</summary>
    void TapCard3()
    {
        TapCard(2);
    }

    /// <summary>カードを押した（4枚目）.</summary>
    void TapCard4()
    {
        TapCard(3);
    }

    /// <summary>カードを押した（5枚目）.</summary>
    void TapCard5()
    {
        TapCard(4);
    }

    /// <summary>カードを押した.</summary>
    void TapCard(int _index)
    {
        if (pokerCards[_index].IsAnimation)
        {
            return;
        }

        if (IsChangeCardIndex(_index))  // 交換するカードだったら
        {
            // 持ちカードにする.
            StartCoroutine(pokerCards[_index].ChangeCardTarget(false));
            SetChangeCardIndex(_index, false);
            gui.SetChangeLabel(_index, "残す");
            gui.SetChangeLabelColor(_index, UnityEngine.Color.white);
        }
        else
        {
            // 交換カードにする.
            StartCoroutine(pokerCards[_index].ChangeCardTarget(true));
            SetChangeCardIndex(_index, true);
            gui.SetChangeLabel(_index, "交換");
            gui.SetChangeLabelColor(_index, new Color32(109, 247, 156, 255));
        }
    }

    //-------------------------------------------------------------------
    // 役の判定.
    //-------------------------------------------------------------------
    /// <summary>役の判定.</summary>
    public POKER_RESULT JudgeHand()
    {
        int jokerCount = JudgeHandJokerCount();

        if (4 <= jokerCount)
        {
            return POKER_RESULT.PR_FIVE_OF_A_KIND;
        }

        int count = JudgeHandPairCount();
        bool flush = JudgeHandFlush(jokerCount);

        bool royalStraight = JudgeHandRoyalStraight(count, jokerCount);
        bool straight = false;
        if (!royalStraight)
        {
            straight = JudgeHandStraight(count, jokerCount);
        }

        return JudgeHand(jokerCount, count, flush, royalStraight, straight);
    }

    /// <summary>役の判定.</summary>
    POKER_RESULT JudgeHand(int jokerCount, int count, bool flush, bool royalStraight, bool straight)
    {
        POKER_RESULT pairResult = POKER_RESULT.PR_NO_PAIR;
        switch (count)
        {
            case (int)PAIR_COUNT.PC_NO_PAIR:
            {
                switch (jokerCount)
                {
                    case 1: pairResult = POKER_RESULT.PR_ONE_PAIR; break;
                    case 2: pairResult = POKER_RESULT.PR_THREE_OF_A_KIND; break;
                    case 3: pairResult = POKER_RESULT.PR_FOUR_OF_A_KIND; break;
                }
                break;
            }

            case (int)PAIR_COUNT.PC_ONE_PAIR:
            {
                switch (jokerCount)
                {
                    case 0: pairResult = POKER_RESULT.PR_ONE_PAIR; break;
                    case 1: pairResult = POKER_RESULT.PR_THREE_OF_A_KIND; break;
                    case 2: pairResult = POKER_RESULT.PR_FOUR_OF_A_KIND; break;
                    case 3: pairResult = POKER_RESULT.PR_FIVE_OF_A_KIND; break;
                }
                break;
            }

            case (int)PAIR_COUNT.PC_TWO_PAIR:
            {
                switch (jokerCount)
                {
                    case 0: pairResult = POKER_RESULT.PR_TWO_PAIR; break;
                    case 1: pairResult = POKER_RESULT.PR_FULL_HOUSE; break;
                }
                break;
            }

            case (int)PAIR_COUNT.PC_THREE_OF_A_KIND:
            {
                switch (jokerCount)
                {
                    case 0: pairResult = POKER_RESULT.PR_THREE_OF_A_KIND; break;
                    case 1: pairResult = POKER_RESULT.PR_FOUR_OF_A_KIND; break;
                    case 2: pairResult = POKER_RESULT.PR_FIVE_OF_A_KIND; break;
                }
                break;
            }

            case (int)PAIR_COUNT.PC_FULL_HOUSE:
            {
                pairResult = POKER_RESULT.PR_FULL_HOUSE;
                break;
            }

            case (int)PAIR_COUNT.PC_FOUR_OF_A_KIND:
            {
                switch (jokerCount)
                {
                    case 0: pairResult = POKER_RESULT.PR_FOUR_OF_A_KIND; break;
                    case 1: pairResult = POKER_RESULT.PR_FIVE_OF_A_KIND; break;
                }
                break;
            }
        }

        if (pairResult == POKER_RESULT.PR_FIVE_OF_A_KIND)
        {
            return pairResult;
        }

        if (royalStraight && flush)
        {
            return POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH;
        }
        else if (straight && flush)
        {
            return POKER_RESULT.PR_STRAIGHT_FLUSH;
        }
        else if (pairResult == POKER_RESULT.PR_FOUR_OF_A_KIND || pairResult == POKER_RESULT.PR_FULL_HOUSE)
        {
            return pairResult;
        }
        else if (flush)
        {
            return POKER_RESULT.PR_FLUSH;
        }
        else if (royalStraight || straight)
        {
            return POKER_RESULT.PR_STRAIGHT;
        }

        return pairResult;
    }

    /// <summary>ジョーカーの数の判定.</summary>
    int JudgeHandJokerCount()
    {
        int count = 0;
        for (int i = 0; i < haveCards.Length; ++i)
        {
            if (haveCards[i].CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>ペアの数の判定.</summary>
    int JudgeHandPairCount()
    {
        int count = 0;
        for (int i = 0; i < haveCards.Length - 1; ++i)
        {
            GoeCasinoPokerCardData goalCard = haveCards[i];
            if (goalCard.CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            for (int otherIndex = i + 1; otherIndex < haveCards.Length; ++otherIndex)
            {
                GoeCasinoPokerCardData otherCard = haveCards[otherIndex];
                if (otherCard.CardMark == POKER_CARD_MARK.PCM_JOKER)
                {
                    continue;
                }

                if (goalCard.Number == otherCard.Number)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>ロイヤルストレートの判定.</summary>
    bool JudgeHandRoyalStraight(int _count, int _jokerCount)
    {
        if (_count > 0)
        {
            return false;
        }

        if (5 <= _jokerCount)
        {
            return true;
        }

        int min = int.MaxValue;
        int max = int.MinValue;
        bool isExistOne = false;
        for (int i = 0; i < haveCards.Length; ++i)
        {
            GoeCasinoPokerCardData card = haveCards[i];
            if (card.CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            int num = card.Number;
            if (card.Number == 1)
            {
                num = 14;
                isExistOne = true;
            }

            if (num < min)
            {
                min = num;
            }

            if (max < num)
            {
                max = num;
            }
        }

        if ((isExistOne || 10 <= min) && max - min <= 4)
        {
            return true;
        }

        return false;
    }

    /// <summary>ストレートの判定.</summary>
    bool JudgeHandStraight(int _count, int _jokerCount)
    {
        if (_count > 0)
        {
            return false;
        }

        if (4 <= _jokerCount)
        {
            return true;
        }

        int min = int.MaxValue;
        int max = int.MinValue;
        for (int i = 0; i < haveCards.Length; ++i)
        {
            GoeCasinoPokerCardData card = haveCards[i];
            if (card.CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            if (card.Number < min)
            {
                min = card.Number;
            }

            if (max < card.Number)
            {
                max = card.Number;
            }
        }

        if (max - min <= 4)
        {
            return true;
        }

        return false;
    }

    /// <summary>フラッシュの判定.</summary>
    bool JudgeHandFlush(int _jokerCount)
    {
        if (4 <= _jokerCount)
        {
            return true;
        }

        int i = 0;
        GoeCasinoPokerCardData goalCard = null;

        // まず、判定すべき最初のカードを探す.
        for (i = 0; i < haveCards.Length - 1; ++i)
        {
            goalCard = haveCards[i];
            // ジョーカーじゃなかったらここで止まる.
            if (goalCard.CardMark != POKER_CARD_MARK.PCM_JOKER)
            {
                break;
            }
        }

        for (int otherIndex = i + 1; otherIndex < haveCards.Length; ++otherIndex)
        {
            GoeCasinoPokerCardData otherCard = haveCards[otherIndex];
            // 判定すべきカードじゃなかったら飛ばす.
            if (otherCard.CardMark == POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            // カードマークが違うということは、フラッシュの役じゃない.
            if (goalCard.CardMark != otherCard.CardMark)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>結果テキスト.</summary>
    string GetResultText(POKER_RESULT _pokerResult)
    {
        switch (_pokerResult)
        {
            case POKER_RESULT.PR_NO_PAIR: return "ノーペア";
            case POKER_RESULT.PR_ONE_PAIR: return "ワンペア";
            case POKER_RESULT.PR_TWO_PAIR: return "ツーペア";
            case POKER_RESULT.PR_THREE_OF_A_KIND: return "スリーカード";
            case POKER_RESULT.PR_STRAIGHT: return "ストレート";
            case POKER_RESULT.PR_FLUSH: return "フラッシュ";
            case POKER_RESULT.PR_FULL_HOUSE: return "フルハウス";
            case POKER_RESULT.PR_FOUR_OF_A_KIND: return "フォーカード";
            case POKER_RESULT.PR_STRAIGHT_FLUSH: return "ストレートフラッシュ";
            case POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH: return "ロイヤル・ストレート・フラッシュ";
            case POKER_RESULT.PR_FIVE_OF_A_KIND: return "ファイブカード";
        }

        return "ノーペア";
    }

    /// <summary>結果演出.</summary>
    public void PerformResultEffect(POKER_RESULT _pokerResult)
    {
        int index = -1;

        switch (_pokerResult)
        {
            case POKER_RESULT.PR_ONE_PAIR: index = 0; break;
            case POKER_RESULT.PR_TWO_PAIR: index = 0; break;
            case POKER_RESULT.PR_THREE_OF_A_KIND: index = 1; break;
            case POKER_RESULT.PR_STRAIGHT: index = 1; break;
            case POKER_RESULT.PR_FLUSH: index = 1; break;
            case POKER_RESULT.PR_FULL_HOUSE: index = 2; break;
            case POKER_RESULT.PR_FOUR_OF_A_KIND: index = 2; break;
            case POKER_RESULT.PR_STRAIGHT_FLUSH: index = 2; break;
            case POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH: index = 3; break;
            case POKER_RESULT.PR_FIVE_OF_A_KIND: index = 3; break;
            default: return;
        }

        if (resultSkillManager && !string.IsNullOrEmpty(resultSkillAssetPath[index]))
        {
            resultSkillManager.ExecParallelAssetSkill(resultSkillAssetPath[index]);
        }
    }

    /// <summary>添付JOKER数を保存.</summary>
    void ClearAddJoker()
    {
        for (int i = 0; i < addJoker.Length; ++i)
        {
            addJoker[i] = 0;
        }
    }

    /// <summary>添付JOKER数を保存.</summary>
    void AddJokerNumber(int _number)
    {
        for (int i = 0; i < addJoker.Length; ++i)
        {
            if (addJoker[i] != 0)
            {
                continue;
            }

            addJoker[i] = _number;
            break;
        }
    }

    /// <summary>手札にボーナスゲーム開始JOKERがあるか.</summary>
    bool IsAddJokerInHaveCard()
    {
        for (int i = 0; i < haveCards.Length; ++i)
        {
            GoeCasinoPokerCardData card = haveCards[i];
            if (card.CardMark != POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            for (int j = 0; j < addJoker.Length; ++j)
            {
                if (addJoker[j] == 0)
                {
                    continue;
                }

                if (addJoker[j] == card.Number)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>ボーナスゲーム中にJOKERを入れる.</summary>
    void AddBonusGameJokerToPickArray()
    {
        for (int i = 0; i < haveCards.Length; ++i)
        {
            GoeCasinoPokerCardData card = haveCards[i];
            if (card.CardMark != POKER_CARD_MARK.PCM_JOKER)
            {
                continue;
            }

            pickCards[pickCardIndex] = (sbyte)(card.Number + 52 - 1);
            pickCardIndex++;
        }
    }

    void ReflectionResultCoin(POKER_RESULT _pokerResult)
    {
        if (_pokerResult == POKER_RESULT.PR_NO_PAIR)
        {
            haveCoin -= betCoin;
            if (haveCoin < 0)
            {
                haveCoin = 0;
            }

            gui.SetCoinLabel(haveCoin, true);
            gui.SetAddCoinLabel(betCoin, false, true);
            gui.EnableCoinAddLabel(true);
        }
        else
        {
            int addCoinVal = betCoin * ResultHandRatio[(int)_pokerResult];

            haveCoin += addCoinVal;

            gui.SetCoinLabel(haveCoin, true);
            gui.SetAddCoinLabel(addCoinVal, true, true);
            gui.EnableCoinAddLabel(true);
        }
    }

    void DebugPrintHaveCard()
    {
#if GOE_DEBUG
        string str = "";
        for (int i = 0; i < 5; ++i)
        {
            switch(haveCards[i].CardMark)
            {
                case POKER_CARD_MARK.PCM_CLUBS: str += "クローバー"; break;
                case POKER_CARD_MARK.PCM_DIAMONDS: str += "ダイヤ"; break;
                case POKER_CARD_MARK.PCM_HEARTS: str += "ハート"; break;
                case POKER_CARD_MARK.PCM_SPADES: str += "スペード"; break;
                case POKER_CARD_MARK.PCM_JOKER: str += "ジョーカー"; break;
            }

            str += haveCards[i].Number;

            if (i != 4)
            {
                str += ",";
            }
        }

        Debug.Log("pickCard[" + str + "]");
#endif
    }

    //-------------------------------------------------------------------
    // デバッグ.
    //-------------------------------------------------------------------
    public void DebugTestCardResult(int _id, POKER_RESULT _ideal,
        POKER_CARD_MARK _m1, int _n1, POKER_CARD_MARK _m2, int _n2, POKER_CARD_MARK _m3, int _n3, POKER_CARD_MARK _m4, int _n4, POKER_CARD_MARK _m5, int _n5)
    {
#if GOE_DEBUG
        haveCards[0].CardMark = _m1;
        haveCards[0].Number = _n1;

        haveCards[1].CardMark = _m2;
        haveCards[1].Number = _n2;

        haveCards[2].CardMark = _m3;
        haveCards[2].Number = _n3;

        haveCards[3].CardMark = _m4;
        haveCards[3].Number = _n4;

        haveCards[4].CardMark = _m5;
        haveCards[4].Number = _n5;

        POKER_RESULT result = JudgeHand();

        if (result != _ideal)
        {
            Debug.LogError(_id + "条件式確認 judgeResult[" + result + "] ideal[" + _ideal + "]");
        }

        for (int i = 0; i < 10; ++i)
        {
            pickCards[i] = -1;
        }
        pickCardIndex = 0;
#endif
    }
}
