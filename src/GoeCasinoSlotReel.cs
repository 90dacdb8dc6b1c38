/*
 * Drives one vertical slot reel made of five reused symbol objects stacked one cell apart. Init
 * lays them out and fills them from a symbol list. The StartSpin coroutine then moves them down
 * each frame through SpinProcess. HeightLimitCheck moves any object that passes the bottom limit
 * back to the top and gives it the next entry, taken from the symbol list or, in number-choice
 * mode, from a shuffled free-game number list. StopSpin or StopSpinFreeGame, called while the
 * coroutine runs, turns the wanted result into a remaining distance, after which the reel stops,
 * shakes briefly and clears IsAnimation. centerPrefabIndex tracks which object sits in the middle
 * row, and the reach, hit, gray-fade and lookup methods reach the three rows around the middle
 * through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeCasinoSlotReel : MonoBehaviour
{
    /// <summary>
    /// リール停止遷移状態.
    /// </summary>
    public enum SPIN_STOP_STATE
    {
        /// <summary>
        /// 停止ポイントにまだ到達していない状態.
        /// </summary>
        SSS_NONE = 0,
        /// <summary>
        /// 実際に設定された停止ポイントに向けて徐々にスピン速度を緩めていっている状態.
        /// </summary>
        SSS_STOP_POINT_RUNNING,
        /// <summary>
        /// 計算上停止ポイントに到達して、それっぽく揺れる演出をしている状態.
        /// </summary>
        SSS_STOP_SHAKE,
        /// <summary>
        /// 停止し、演出が完了した状態.
        /// </summary>
        SSS_STOP_COMPLETE
    }

    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// スロットシンボルプレハブ.
    /// </summary>
    public GameObject slotSymbolPrefab;

    /// <summary>
    /// Vertical spacing between neighbouring symbol objects; every distance in the stop and wrap
    /// logic is counted in multiples of this.
    /// </summary>
    readonly float CELL_HEIGHT = 110.0f;							//配置されているスロットシンボルの高さ
    /// <summary>
    /// The five objects start at -2 to +2 cells around the reel origin, and index 2 starts in the
    /// middle.
    /// </summary>
    readonly int SYMBOL_PREFAB_NUM = 5;								//リールにセットするスロットシンボルプレハブの数
    /// <summary>
    /// Speed cap in local units per second; at 60 fps this is about 250 units, a little over two
    /// cells, per frame.
    /// </summary>
    readonly float MAX_SPIN_SPEED = 15015.0f;                       //リールの回転速度最大

    [SerializeField]
    float spinSpeed = 0f;							//スロットリールの回転速度
    /// <summary>
    /// Acceleration per second; starting from zero the reel reaches MAX_SPIN_SPEED after about 1.5
    /// seconds.
    /// </summary>
    readonly float ADD_SPIN_SPEED = 10001.0f;

    /// <summary>
    /// Position of this reel among its siblings, used to pick the row for the diagonal bits in
    /// ReachPerform and HitPerform.
    /// </summary>
    int reelIndex = 0;
    float limitHeight = 0;                          //リールの高さ制限
    /// <summary>
    /// Full stack height (5 × 110 = 550) added to a wrapped object, which puts it one cell above
    /// the current top object.
    /// </summary>
    float limitResetAddValue = 0;
    float limitMoveValue = 0;
                                                    //リールの停止演出で使用
    float shakePower = 2f;
    /// <summary>
    /// Duration of that shake in seconds; the sine completes two cycles in this time.
    /// </summary>
    float shakeTime = 0.2f;
    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// リール停止遷移状態.
    /// </summary>
    SPIN_STOP_STATE spinStopState = SPIN_STOP_STATE.SSS_NONE;

    /// <summary>
    /// Symbol ids for this reel, held by reference and read backward from the end through
    /// symbolCount.
    /// </summary>
    List<int> listSymbol = null;
    GoeCasinoSlotSymbol[] slotSymbol = null;						//このリールに配置されているスロットシンボルプレハブ
    /// <summary>
    /// Only ever moves downward with wraparound, so the middle row's entry is symbolCount + 3 (mod
    /// count).
    /// </summary>
    int symbolCount = 0;											//リールのスロットシンボル番号カウンタ
    /// <summary>
    /// Starts at 2 and advances by one (mod 5) each time an object wraps, because the wrapped
    /// object leaves the bottom and the next index up becomes the middle.
    /// </summary>
    int centerPrefabIndex = 0;							//中央にあるプレハブのインデックス

    /// <summary>
    /// Distance still to travel before stopping, set by StopSpin or StopSpinFreeGame and used up
    /// step by step in SpinProcess.
    /// </summary>
    float stopEndMove = 0.0f;							//停止演出が終わるまでの数値

    /// <summary>
    /// Reel y recorded when the stop point is reached; the shake oscillates around it and restores
    /// it at the end.
    /// </summary>
    float shakeStartPosY = 0.0f;
    float shakeNowTime = 0.0f;

    /// <summary>
    /// Stop flags set by StopSpin and cleared by StartSpin; isReach and isFreeGameStart choose the
    /// stop sound.
    /// </summary>
    bool isReach = false;
    bool isFreeGameStart = false;
    bool isHit = false;

    float reachStopDeceleration = 0.0f;                 //リーチ演出が発生した場合の減速量

    #region FREEGAME
    /// <summary>
    /// Next entry of listFreeGameNumber to hand out; unlike symbolCount it counts upward.
    /// </summary>
    int freeGameNumberCount = 0;
    int[] listFreeGameNumber = null;
    /// <summary>
    /// isFreeGame changes which symbol sprite and stop sound are used; isFreeGameNumberChoice makes
    /// HeightLimitCheck hand out numbers instead of symbols.
    /// </summary>
    bool isFreeGame = false;
    bool isFreeGameNumberChoice = false;

    #endregion

    #region PROPERTY
    /// <summary>
    /// True from the start of StartSpin until its shake finishes, so callers can poll it to wait
    /// for the reel.
    /// </summary>
    public bool IsAnimation
    {
        get;
        set;
    }
    #endregion PROPERTY

    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <param name="_reelSymbolList">スロットリールのシンボルリスト</param>
    public void Init(List<int> _reelSymbolList, int _reelIndex)
    {
        // The lowest object starts two cells below the reel origin, so index 2 lands at y = 0.
        float cellStartHeight = CELL_HEIGHT * -2.0f;
        
        if (null == slotSymbol)
        {
            slotSymbol = new GoeCasinoSlotSymbol[SYMBOL_PREFAB_NUM];
        }
        //プレハブを生成して初期化
        centerPrefabIndex = 2;
        for (int i=0; i<slotSymbol.Length; i++)
        {
            // Each call instantiates five new objects and stores them in the array.
            GameObject obj = Instantiate(slotSymbolPrefab);
            GoeCasinoSlotSymbol tmpSlot = obj.GetComponent<GoeCasinoSlotSymbol>();
            // Only reel index 1 passes true to the symbol's Init.
            tmpSlot.Init(_reelIndex == 1);
            tmpSlot.transform.parent = transform;
            tmpSlot.transform.localPosition = new Vector3(0, cellStartHeight + CELL_HEIGHT * i, 0);
            tmpSlot.transform.localScale = Vector3.one;
            slotSymbol[i] = tmpSlot;
        }
        listSymbol = _reelSymbolList;
        // Filling starts from the last entry and walks backward: with 20 entries, objects 0..4
        // (bottom to top) get entries 19..15 and the counter ends at 14.
        symbolCount = listSymbol.Count - 1;									//リールのスロットシンボル番号カウンタ
        
        //現在スロットリールの配置をプレハブにセット
        for (int i = 0; i < slotSymbol.Length; i++)
        {
            ChangeSlotSymbol(i, (SLOT_SYMBOL)listSymbol[symbolCount]);
            symbolCount--;
            if (0 > symbolCount)
            {
                // Below zero the counter wraps back to the end of the list.
                symbolCount = symbolCount + listSymbol.Count;
            }
        }

        // The wrap threshold equals the starting y of the lowest object.
        limitHeight = CELL_HEIGHT * -2.0f;
        limitResetAddValue = CELL_HEIGHT * SYMBOL_PREFAB_NUM;

        reelIndex = _reelIndex;
    }

    #region スピン処理

    /// <summary>
    /// スピンを開始する.
    /// </summary>
    /// <param name="_isMax">true:最大速度から回転を開始する</param>
    /// <returns></returns>
    public IEnumerator StartSpin(bool _isMax)
    {
        //スピン処理に入ったら回転中フラグをたてる
        IsAnimation = true;

        //初期化処理
        spinStopState = SPIN_STOP_STATE.SSS_NONE;
        // Flags from the previous stop are cleared, so a StopSpinFreeGame stop, which leaves them
        // alone, plays the plain stop sound.
        isReach = false;
        isFreeGameStart = false;
        isHit = false;

        // _isMax skips acceleration; otherwise SpinProcess ramps up from zero.
        if (_isMax)
        {
            spinSpeed = MAX_SPIN_SPEED;
        }
        else
        {
            spinSpeed = 0.0f;
        }


        // Runs once per frame; the loop leaves the running states only after StopSpin or
        // StopSpinFreeGame is called from outside.
        while (true)
        {
            //リールがまわっている状態
            if(spinStopState == SPIN_STOP_STATE.SSS_NONE || spinStopState == SPIN_STOP_STATE.SSS_STOP_POINT_RUNNING)
            {
                // SpinProcess returns true on the frame it reaches the stop point and has already
                // switched to SSS_STOP_SHAKE, so the shake starts on the next frame.
                bool end = SpinProcess();
                if (end)
                {
                    // The reel's own transform is shaken, not the symbol objects.
                    shakeStartPosY = transform.localPosition.y;
                    shakeNowTime = 0.0f;
                }
            }
            else if (spinStopState == SPIN_STOP_STATE.SSS_STOP_SHAKE)
            {
                shakeNowTime = shakeNowTime + Time.deltaTime;

                // Once shakeTime has passed, the reel is put back exactly at its recorded y.
                if (shakeTime < shakeNowTime)
                {
                    //揺れる演出が完成しきったとき
                    Vector3 pos = transform.localPosition;
                    pos.y = shakeStartPosY;
                    transform.localPosition = pos;
                    spinStopState = SPIN_STOP_STATE.SSS_STOP_COMPLETE;
                }
                else
                {
                    //揺れる演出途中
                    Vector3 pos = transform.localPosition;

                    float nt = Mathf.Clamp01(shakeNowTime/shakeTime);

                    // Two full sine cycles starting downward: at nt = 0.125 the sine is -1, so y
                    // is shakeStartPosY - 2.
                    float y = Mathf.Sin(-nt * 4.0f * Mathf.PI);

                    pos.y = shakeStartPosY + (shakePower * y);
                    transform.localPosition = pos;
                    
                }
            }
            else if (spinStopState == SPIN_STOP_STATE.SSS_STOP_COMPLETE)
            {
                //リールの停止演出が終了
                break;
            }
            yield return 0;
        }

        //停止演出が終わったらアニメーション中フラグを落とす
        IsAnimation = false;
    }


    /// <summary>
    /// スピンを行っている処理.
    /// </summary>
    public bool SpinProcess()
    {
        float moveValue = 0.0f;

        // Speed grows by ADD_SPIN_SPEED per second and is clamped; the stop state does not lower
        // it, so the reel reaches its stop point at the current speed.
        spinSpeed = spinSpeed + (ADD_SPIN_SPEED * Time.deltaTime);

        if( MAX_SPIN_SPEED < spinSpeed )
        {
            spinSpeed = MAX_SPIN_SPEED;
        }


        // Frame distance is split into steps of at most one cell: at max speed and 1/60 s, 250.25
        // becomes 110, 110 and 30.25.
        moveValue = spinSpeed * Time.deltaTime;
        //移動量分移動しきるまで処理を繰り返す
        do
        {
            float moveStep = 0.0f;
            if (moveValue <= CELL_HEIGHT)
            {
                moveStep = moveValue;
            }
            else
            {
                moveStep = CELL_HEIGHT;
            }
            // moveValue goes negative once the last partial step is taken, which ends the loop.
            moveValue = moveValue - CELL_HEIGHT;

            bool isStop = false;
            //停止処理
            if (spinStopState == SPIN_STOP_STATE.SSS_STOP_POINT_RUNNING)
            {
                // When the remaining stop distance fits in this step, only that much is moved,
                // which lands the reel on the cell grid.
                if (stopEndMove <= moveStep)
                {
                    //実際に停止する処理
                    moveStep = stopEndMove;
                    spinStopState = SPIN_STOP_STATE.SSS_STOP_SHAKE;

                    isStop = true;

                    // The sound plays on the exact step the reel stops.
                    PlayStopSE();
                }
                else
                {
                    stopEndMove -= moveStep;
                }
            }
           
            //移動
            for (int i = 0; i < slotSymbol.Length; i++)
            {
                Vector3 tmpVec = slotSymbol[i].transform.localPosition;
                tmpVec.y -= moveStep;
                // The final stop step skips the wrap check, so an object that lands exactly on
                // limitHeight stays there until the next spin's first step wraps it.
                if (!isStop)
                {
                    // Each step is at most one cell and the objects are one cell apart, so at most
                    // one object wraps per step and entries are handed out in order.
                    tmpVec.y = HeightLimitCheck(i, tmpVec.y);
                }
                slotSymbol[i].transform.localPosition = tmpVec;
            }

            if (isStop)
            {
                // Returning ends the frame's movement; any distance left over is dropped.
                return true;
            }

        }
        while (0.0f <= moveValue);

        return false;
    }

    /// <summary>
    /// リール停止のSEを鳴らす.
    /// </summary>
    public void PlayStopSE()
    {
        // Outside free games every stop uses Stop1; during free games a reach uses Stop2, or Stop3
        // when it also starts a free game.
        if (!isFreeGame)
        {
            GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Stop1", 1.0f, 1.0f);
        }
        else
        {
            if (!isReach)
            {
                GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Stop1", 1.0f, 1.0f);
            }
            else
            {
                if (!isFreeGameStart)
                {
                    GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Stop2", 1.0f, 1.0f);
                }
                else
                {
                    GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Stop3", 1.0f, 1.0f);
                }
            }
        }
    }


    /// <summary>
    /// リールの停止を指示・リール停止時に表示するシンボルを指定.
    /// </summary>
    /// <param name="_stopSymbolIndex">停止時表示するシンボル</param>
    public void StopSpin(int _stopSymbolIndex, bool _isReach, bool _isFreeGameStart, bool _isHit)
    {
        float endMove = 0.0f;

        isReach = _isReach;
        isFreeGameStart = _isFreeGameStart;
        isHit = _isHit;

        reachStopDeceleration = 0.0f;
        // The caller's index is shifted down by one before it is compared with listSymbol
        // positions.
        _stopSymbolIndex -= 1;

        //中央を指すカウンタから何個移動したら指定したシンボルが停止するか計算
        int tmpSymInd = symbolCount + SYMBOL_PREFAB_NUM - GetOffsetCenterCount();

        // tmpSymInd is the list index in the middle row, symbolCount + 5 - 2, and this folds it
        // back into range.
        if(listSymbol.Count < tmpSymInd)
        {
            tmpSymInd -= listSymbol.Count;
        }

        // The middle entry's index drops by one per cell moved, so the difference is the cell
        // count: with 20 entries, middle 17 and target 15, the reel moves 2 cells (220 units).
        int tmpCalc = tmpSymInd - _stopSymbolIndex;

        if( tmpCalc == 0 )
        {
            // A target already in the middle row forces a full turn of listSymbol.Count cells
            // instead of stopping in place.
            tmpCalc = listSymbol.Count;
        }
        else if( tmpCalc < 0 )
        {
            // Negative differences wrap around the list: with 20 entries, middle 3 and target 18
            // give 5 cells.
            tmpCalc = tmpCalc + listSymbol.Count;
        }

        endMove = CELL_HEIGHT * tmpCalc;

        // The extra distance brings object 0, and with it every object, onto a multiple of
        // CELL_HEIGHT.
        float errorD = slotSymbol[0].transform.localPosition.y;

        if(0.0f <= errorD)
        {
            // For y = 30 this adds 30, moving the object down to 0.
            stopEndMove = endMove + Mathf.Abs(errorD % (int)CELL_HEIGHT);
        }
        else
        {
            // For y = -150.5 the remainder is -40.5, so 69.5 is added, moving the object down to
            // -220.
            stopEndMove = endMove + (CELL_HEIGHT - Mathf.Abs(errorD % (int)CELL_HEIGHT));
        }

        //実際に停止する状態へ
        spinStopState = SPIN_STOP_STATE.SSS_STOP_POINT_RUNNING;

    }

    /// <summary>
    /// フリーゲーム数選択時のリール停止
    /// </summary>
    /// <param name="_freeGameNum">停止目標のフリーゲーム数</param>
    public void StopSpinFreeGame(int _freeGameNum)
    {
        float endMove = 0.0f;

        // Only isHit is cleared here; isReach and isFreeGameStart keep the values StartSpin gave
        // them.
        isHit = false;

        int tmpCount = 0;
        //中央を指すカウンタから何個移動したら指定フリーゲーム数が停止するか計算
        int tmpFreeGameIndex = freeGameNumberCount - SYMBOL_PREFAB_NUM + GetOffsetCenterCount();

        // freeGameNumberCount - 3 is the index shown in the middle row, and this brings it back
        // into range.
        while( tmpFreeGameIndex < 0 )
        {
            tmpFreeGameIndex += listFreeGameNumber.Length;
        }

        // Walks forward from the middle entry, counting cells until the wanted number is found. A
        // number already in the middle gives zero cells, so only the grid alignment is moved, and
        // a number not in the list leaves the count at the list length.
        for (int i = 0; i < listFreeGameNumber.Length; i++)
        {
            if( _freeGameNum == listFreeGameNumber[tmpFreeGameIndex] )
            {
                break;
            }

            tmpFreeGameIndex++;

            if (listFreeGameNumber.Length <= tmpFreeGameIndex)
            {
                tmpFreeGameIndex = 0;
            }


            tmpCount++;
        }

        

        endMove = CELL_HEIGHT * tmpCount;

        // Same grid alignment as in StopSpin.
        float errorD = slotSymbol[0].transform.localPosition.y;

        if (0.0f <= errorD)
        {
            stopEndMove = endMove + Mathf.Abs(errorD % (int)CELL_HEIGHT);
        }
        else
        {
            stopEndMove = endMove + (CELL_HEIGHT - Mathf.Abs(errorD % (int)CELL_HEIGHT));
        }

        //実際に停止する状態へ
        spinStopState = SPIN_STOP_STATE.SSS_STOP_POINT_RUNNING;
    }


    /// <summary>
    /// 配置しているプレハブ数から中央プレハブのオフセットを計算.
    /// </summary>
    /// <returns>中央を指しているスロットシンボル管理メモリ</returns>
    int GetOffsetCenterCount()
    {
        // Fixed at 2, the middle of five objects, matching the starting centerPrefabIndex.
        return 2;
    }


    void ChangeSlotSymbol(int _index, SLOT_SYMBOL _slotSymbol)
    {
        //フリーゲーム中はメタルをハイヒールに変換
        if (isFreeGame && _slotSymbol == SLOT_SYMBOL.SS_INTO_SYMBOL)
        {
            _slotSymbol = SLOT_SYMBOL.SS_HIGH_HEELED;
        }

        slotSymbol[_index].SlotSymbol = _slotSymbol;
        slotSymbol[_index].spriteSymbol.spriteName = GoeCasinoSlotSymbol.GetSymbolSpriteName(_slotSymbol, false);
    }

    /// <summary>
    /// Sets the number on the object's main sprite, whereas ChangeFreeGameSymbol uses the separate
    /// number sprite.
    /// </summary>
    void ChangeSlotNumber(int _index, int _freeGameNum)
    {
        slotSymbol[_index].FreeGameNumber = _freeGameNum;
        slotSymbol[_index].spriteSymbol.spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName(_freeGameNum);
    }

    /// <summary>
    /// リールの高さ制限をチェックする関数.
    /// </summary>
    /// <param name="_index"></param>
    /// <param name="_posY"></param>
    /// <returns></returns>
    float HeightLimitCheck(int _index, float _posY)
    {
        // An object at -230 moves to 320, one cell above the object at 210, and then gets the next
        // entry.
        if (_posY <= limitHeight)
        {
            _posY = _posY + limitResetAddValue;
            // Normal mode reads listSymbol backward; number-choice mode reads listFreeGameNumber
            // forward.
            if (!isFreeGameNumberChoice)
            {
                ChangeSlotSymbol(_index, (SLOT_SYMBOL)listSymbol[symbolCount]);
                symbolCount--;
                if (0 > symbolCount)
                {
                    symbolCount = symbolCount + listSymbol.Count;
                }
            }
            else
            {
                ChangeFreeGameSymbol(_index, listFreeGameNumber[freeGameNumberCount]);
                freeGameNumberCount++;
                if (listFreeGameNumber.Length <= freeGameNumberCount)
                {
                    freeGameNumberCount = 0;
                }
            }
            // The bottom object went to the top, so the middle role passes to the next index up: 2
            // becomes 3 when object 0 wraps.
            centerPrefabIndex++;
            if (SYMBOL_PREFAB_NUM <= centerPrefabIndex)
            {
                centerPrefabIndex = 0;
            }
        }

        return _posY;
    }

    #endregion スピン処理

    #region リーチ演の演出
    /// <summary>
    /// リーチ演出
    /// </summary>
    /// <param name="_bitReach"></param>
    /// <param name="_isStart">true:演出を開始/false:演出を停止</param>
    public void ReachPerform(int _bitReach, bool _isStart)
    {
        // Bits: 0x01 middle, 0x02 upper, 0x04 lower; 0x08 and 0x10 are diagonals whose row depends
        // on reelIndex. For example, 0x03 marks the middle and upper objects.
        int upperIndex = GetUpperSymbolPrefabIndex();
        int lowerIndex = GetLowerSymbolPrefabIndex();
        
        //中央
        if ((_bitReach & 0x01) != 0)
        {
            ReachPerformSymbolPrefab(centerPrefabIndex, _isStart);
        }

        //上
        if ((_bitReach & 0x02) != 0)
        {
            ReachPerformSymbolPrefab(upperIndex, _isStart);
        }

        //下
        if ((_bitReach & 0x04) != 0)
        {
            ReachPerformSymbolPrefab(lowerIndex, _isStart);
        }

        //左斜め下
        if ((_bitReach & 0x08) != 0)
        {
            // Reel 0 uses its upper row and reel 1 its middle row for this diagonal; other reel
            // indices mark nothing here.
            if (reelIndex == 0)
            {
                ReachPerformSymbolPrefab(upperIndex, _isStart);
            }
            else if (reelIndex == 1)
            {
                ReachPerformSymbolPrefab(centerPrefabIndex, _isStart);
            }
        }

        //左斜め上
        if ((_bitReach & 0x10) != 0)
        {
            if (reelIndex == 0)
            {
                ReachPerformSymbolPrefab(lowerIndex, _isStart);
            }
            else if (reelIndex == 1)
            {
                ReachPerformSymbolPrefab(centerPrefabIndex, _isStart);
            }
        }
    }

    /// <summary>
    /// 指定したシンボルプレハブをリーチ演出する関数.
    /// </summary>
    /// <param name="_index">シンボルプレハブのインデックス</param>
    /// <param name="_isStart">true:演出を開始/false:演出を停止</param>
    public void ReachPerformSymbolPrefab(int _index, bool _isStart)
    {
        if(_isStart)
        {
            slotSymbol[_index].PlayReachPerform();
        }
        else
        {
            slotSymbol[_index].StopReachPerform();
        }        
    }

    #endregion リーチ演出の演出

    #region 当たり演出

    /// <summary>
    /// リールの当たり演出関数.
    /// </summary>
    /// <param name="_hitReach"></param>
    /// <param name="_isStart"></param>
    public void HitPerform(int _hitReach, bool _isStart)
    {
        // Same bit layout as ReachPerform, with reel 2 also mapped for both diagonals.
        int upperIndex = GetUpperSymbolPrefabIndex();
        int lowerIndex = GetLowerSymbolPrefabIndex();

        //中央
        if ((_hitReach & 0x01) != 0)
        {
            HitPerformSymbolPrefab(centerPrefabIndex, _isStart);
        }

        //上
        if ((_hitReach & 0x02) != 0)
        {
            HitPerformSymbolPrefab(upperIndex, _isStart);
        }

        //下
        if ((_hitReach & 0x04) != 0)
        {
            HitPerformSymbolPrefab(lowerIndex, _isStart);
        }

        //左斜め下
        if ((_hitReach & 0x08) != 0)
        {
            // This diagonal runs upper, middle, lower across reels 0, 1 and 2; the 0x10 diagonal
            // runs the other way.
            if (reelIndex == 0)
            {
                HitPerformSymbolPrefab(upperIndex, _isStart);
            }
            else if (reelIndex == 1)
            {
                HitPerformSymbolPrefab(centerPrefabIndex, _isStart);
            }
            else if (reelIndex == 2)
            {
                HitPerformSymbolPrefab(lowerIndex, _isStart);
            }
        }

        //左斜め上
        if ((_hitReach & 0x10) != 0)
        {
            if (reelIndex == 0)
            {
                HitPerformSymbolPrefab(lowerIndex, _isStart);
            }
            else if (reelIndex == 1)
            {
                HitPerformSymbolPrefab(centerPrefabIndex, _isStart);
            }
            else if (reelIndex == 2)
            {
                HitPerformSymbolPrefab(upperIndex, _isStart);
            }
        }
    }

    /// <summary>
    /// 指定したシンボルプレハブを当たり演出する関数.
    /// </summary>
    /// <param name="_index">シンボルプレハブのインデックス</param>
    /// <param name="_isStart">true:演出を開始/false:演出を停止</param>
    public void HitPerformSymbolPrefab(int _index, bool _isStart)
    {
        if( _isStart )
        {
            slotSymbol[_index].PlayHitPerform();
        }
        else
        {
            slotSymbol[_index].StopHitPerform();
        }
    }
    #endregion
    /// <summary>
    /// 3つのシンボルをグレイ化かフェイドインする.
    /// </summary>
    public void SymbolGrayFadeIn()
    {
        // Applies only to the three rows around the middle; the other two objects are left
        // unchanged.
        int upperIndex = GetUpperSymbolPrefabIndex();
        int lowerIndex = GetLowerSymbolPrefabIndex();

        slotSymbol[upperIndex].SymbolGrayFadeIn();
        slotSymbol[centerPrefabIndex].SymbolGrayFadeIn();
        slotSymbol[lowerIndex].SymbolGrayFadeIn();
    }

    /// <summary>
    /// 3つのシンボルをグレイ化からフェイドアウトする.
    /// </summary>
    public void SymbolGrayFadeOut()
    {
        int upperIndex = GetUpperSymbolPrefabIndex();
        int lowerIndex = GetLowerSymbolPrefabIndex();

        slotSymbol[upperIndex].SymbolGrayFadeOut();
        slotSymbol[centerPrefabIndex].SymbolGrayFadeOut();
        slotSymbol[lowerIndex].SymbolGrayFadeOut();
    }



    /// <summary>
    /// 中央プレハブの上にあるプレハブのインデックスを取得する関数.
    /// </summary>
    /// <returns></returns>
    public int GetUpperSymbolPrefabIndex()
    {
        // Wraps 4 to 0: with the middle at index 4, the upper object is 0.
        int returnValue = centerPrefabIndex + 1;

        if (SYMBOL_PREFAB_NUM <= returnValue)
        {
            returnValue = 0;
        }

        return returnValue;
    }

    /// <summary>
    /// 中央プレハブの下にあるプレハブのインデックスを取得する関数.
    /// </summary>
    /// <returns></returns>
    public int GetLowerSymbolPrefabIndex()
    {
        // With the middle at 0, the lower object is 4.
        int returnValue = centerPrefabIndex - 1;

        if (returnValue < 0)
        {
            returnValue = SYMBOL_PREFAB_NUM - 1;
        }

        return returnValue;
    }

    public int GetMostUnderSymbolPrefabIndex()
    {
        // Two below the middle, which is the bottom object; a middle of 1 gives 4.
        int returnValue = centerPrefabIndex - 2;
        if( returnValue < 0 )
        {
            returnValue = (SYMBOL_PREFAB_NUM + returnValue);
        }
        return returnValue;
    }

    #region 演出

    #region スロットに戻る演出
    /// <summary>
    /// フリーゲーム数選択演出からスロットに戻る通常の演出.
    /// </summary>
    public void NormalGameMode()
    {
        //移動するたびにシンボルカウンタをカウントダウンしループする必要があるため
        int tmpSymbolCount = symbolCount + SYMBOL_PREFAB_NUM;

        // symbolCount + 5 is the listSymbol index of the bottom object, two below the middle's
        // symbolCount + 3, and this folds it into range.
        if( listSymbol.Count <= tmpSymbolCount )
        {
            tmpSymbolCount -= listSymbol.Count;
        }

        int mostUnderSymbolPrefabIndex = GetMostUnderSymbolPrefabIndex();

        // Refills all five objects from bottom to top with decreasing list indices, the same order
        // HeightLimitCheck uses, so normal spinning resumes where the list left off.
        for (int i = 0; i < slotSymbol.Length; i++)
        {
            ChangeSlotSymbol(mostUnderSymbolPrefabIndex, (SLOT_SYMBOL)listSymbol[tmpSymbolCount]);
            tmpSymbolCount--;
            if (0 > tmpSymbolCount)
            {
                tmpSymbolCount = tmpSymbolCount + listSymbol.Count;
            }

            // Each object's transition coroutine runs on this reel's MonoBehaviour.
            StartCoroutine(slotSymbol[mostUnderSymbolPrefabIndex].NormalGameMode());

            mostUnderSymbolPrefabIndex++;
            if (slotSymbol.Length <= mostUnderSymbolPrefabIndex)
            {
                mostUnderSymbolPrefabIndex = 0;
            }
        }

        // From here on, HeightLimitCheck feeds listSymbol again.
        isFreeGameNumberChoice = false;
    }

    #endregion 

    #region フリーゲーム数選択演出
    /// <summary>
    /// フリーゲーム数選択演出開始
    /// </summary>
    public void FreeGameNumberChoiceMode(int _freeGameNum, int _freeGameMinNum, int _freeGameMaxNum)
    {
        // A new shuffled list is built on each call.
        CreateFreeGameNumberList(_freeGameMinNum, _freeGameMaxNum);

        // Numbers are dealt from index 0 upward, bottom object first, so the middle row gets index
        // 2 and the counter ends at 5 (mod length); a list shorter than five repeats numbers.
        freeGameNumberCount = 0;

        //移動するたびにシンボルカウンタをカウントダウンしループする必要があるため
        int mostUnderSymbolPrefabIndex = GetMostUnderSymbolPrefabIndex();

        for (int i = 0; i < slotSymbol.Length; i++)
        {
            ChangeFreeGameSymbol(mostUnderSymbolPrefabIndex, listFreeGameNumber[freeGameNumberCount]);
            freeGameNumberCount++;
            if( listFreeGameNumber.Length <= freeGameNumberCount )
            {
                freeGameNumberCount = 0;
            }

            StartCoroutine(slotSymbol[mostUnderSymbolPrefabIndex].FreeGameNumberChoiceMode());

            mostUnderSymbolPrefabIndex++;
            if (slotSymbol.Length <= mostUnderSymbolPrefabIndex)
            {
                mostUnderSymbolPrefabIndex = 0;
            }
        }

        // Set after filling, so HeightLimitCheck hands out numbers from the next wrap on.
        isFreeGameNumberChoice = true;
    }


    public void DisableCenterNumberPrefab()
    {
        // Acts on whichever object is currently in the middle row.
        slotSymbol[centerPrefabIndex].DisableNumber();
    }


    #endregion フリーゲーム数選択演出

    /// <summary>
    /// Only symbols assigned after this call get the substitution in ChangeSlotSymbol; PlayStopSE
    /// reads the flag at each stop.
    /// </summary>
    public void StartFreeGame()
    {
        isFreeGame = true;
    }

    public void EndFreeGame()
    {
        isFreeGame = false;
    }

    /// <summary>
    /// フリーゲーム数を回し入れ決定する前の候補リストを作る.
    /// </summary>
    /// <param name="_freeGameMinNum"></param>
    /// <param name="_freeGameMaxNum"></param>
    void CreateFreeGameNumberList(int _freeGameMinNum, int _freeGameMaxNum)
    {
        // With min 5 and max 10 the list holds 5..10, six entries; max must not be below min.
        listFreeGameNumber = new int[_freeGameMaxNum - _freeGameMinNum + 1];

        for (int i = 0; i < listFreeGameNumber.Length; i++)
        {
            listFreeGameNumber[i] = _freeGameMinNum + i;
        }

        //シャッフル
        System.Random rng = new System.Random();
        int n = listFreeGameNumber.Length;
        // Fisher–Yates shuffle: each position from the end swaps with a random one at or before
        // it, so every order is equally likely.
        while (n > 1) {
            n--;
            int k = rng.Next(n + 1);
            int value = listFreeGameNumber[k];
            listFreeGameNumber[k] = listFreeGameNumber[n];
            listFreeGameNumber[n] = value;
        }
    }

    void ChangeFreeGameSymbol(int _index, int _num)
    {
        slotSymbol[_index].FreeGameNumber = _num;
        // Writes to the number sprite and leaves the symbol sprite untouched.
        slotSymbol[_index].spriteFreeGameNumber.spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName(_num);

    }

    #endregion 演出


    /// <summary>
    /// 入った絵柄が表示されているシンボルのローカルポジションを返す関数.
    /// </summary>
    /// <returns></returns>
    public Vector3 GetIntoSymbolLocalPosition()
    {
        // Rows are checked upper, middle, lower, and the first object whose IsIntoSymbol is true
        // wins; its position is local to this reel. Vector3.zero comes back when none matches.
        int symbolPrefabIndex = 0;

        //上
        symbolPrefabIndex = GetUpperSymbolPrefabIndex();
        if( slotSymbol[symbolPrefabIndex].IsIntoSymbol() )
        {
            return slotSymbol[symbolPrefabIndex].transform.localPosition;
        }

        //中央
        symbolPrefabIndex = centerPrefabIndex;
        if (slotSymbol[symbolPrefabIndex].IsIntoSymbol())
        {
            return slotSymbol[symbolPrefabIndex].transform.localPosition;
        }

        //下
        symbolPrefabIndex = GetLowerSymbolPrefabIndex();
        if (slotSymbol[symbolPrefabIndex].IsIntoSymbol())
        {
            return slotSymbol[symbolPrefabIndex].transform.localPosition;
        }

        return Vector3.zero;
    }

}
