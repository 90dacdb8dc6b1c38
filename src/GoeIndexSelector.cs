/*
 * Hands out indices 0 to num−1 for repeated choices. Init sets the count and clears all state, and
 * ChoiceIndex builds selectList on first use. Loop wraps around, Clamp stops on the last index,
 * and Random1 picks uniformly on every call. Random2 walks a shuffled list and reshuffles after
 * its last entry, so an index never repeats within one pass.
 */
using UnityEngine;

/// <summary>
/// 汎用ループ用インデックス選択システム
/// </summary>
[System.Serializable]
public class GoeIndexSelector
{
    /// <summary>
    /// 選択モード
    /// </summary>
    public SelectMode selectMode;
    /// <summary>
    /// 選択モード
    /// </summary>
    public enum SelectMode
    {
        /// <summary>
        /// 順にループ
        /// </summary>
        Loop,
        /// <summary>
        /// 最後から先頭に戻らないでループ
        /// </summary>
        Clamp,
        /// <summary>
        /// ランダムで選択
        /// </summary>
        Random1,    // とにかく完全ランダム
        /// <summary>
        /// ランダムで選択（但し連続して最大２同じ行動にならない）
        /// </summary>
        Random2,    // 同時に連続２同じ行動にさせない
    }
    
    /// <summary>
    /// 数
    /// </summary>
    private int selectNum;
    /// <summary>
    /// 選択リスト
    /// </summary>
    private int[] selectList;
    /// <summary>
    /// Starts at −1 so the first increment lands on 0. oldSelectIndex keeps the last value returned
    /// for the Random2 reshuffle.
    /// </summary>
    private int selectIndex = -1;
    private int oldSelectIndex = 0;
    
    public void Init(int num)
    {
        selectNum = num;
        
        selectList = null;
        selectIndex = -1;
        oldSelectIndex = 0;
    }
    
    public int ChoiceIndex()
    {
        // 一つだけならシャッフルの必要なし
        if (selectNum == 0)
        {
            return 0;
        }
        else if (selectNum == 1)
        {
            return 0;
        }

        // リストが設定されて無い場合、最初に行う
        if (selectList == null || selectList.Length == 0)
        {
            sortSelectList();
        }

        // 選択モードに分岐
        switch( selectMode )
        {
        // With a count of 3, Clamp yields 0, 1, 2, 2, … while Loop below yields 0, 1, 2, 0, ….
        case SelectMode.Clamp:
            selectIndex++;
            if (selectIndex >= selectNum)
            {
                selectIndex = (selectNum-1);
            }
            break;

        case SelectMode.Loop:
            selectIndex++;
            if (selectIndex >= selectNum)
            {
                selectIndex = 0;
            }
            break;

        case SelectMode.Random1:
            selectIndex = Random.Range(0, selectNum);
            break;

        case SelectMode.Random2:
            selectIndex++;

            if (selectIndex >= selectNum)
            {
                selectIndex = 0;
                sortSelectList();
            }
            break;
        }
        
        // Outside Random2 the list is the identity, so the result equals selectIndex.
        int tmpSelectIndex = selectList[selectIndex];
        
        oldSelectIndex = tmpSelectIndex;
        return tmpSelectIndex;
    }
    
    /// <summary>
    /// 全体ソート
    /// </summary>
    private void sortSelectList()
    {
        // Rebuilds the identity list. For Random2, each slot is swapped with a random slot, and if
        // the new first entry equals the value just returned it is swapped with the last slot. For
        // example, after a pass ending in 2, a shuffle of [2,0,1] becomes [1,0,2], so no value
        // repeats across the reshuffle. Because Init sets oldSelectIndex to 0, a first Random2
        // list never starts with 0.
        selectList = new int[selectNum];
        
        for (int i=0; i<selectNum; i++)
        {
            selectList[i] = i;
        }
        
        if (selectMode == SelectMode.Random2)
        {
            for (int i=0; i<selectNum; i++)
            {
                int j = Random.Range(0, selectNum);
                
                if (i == j) {
                    continue;
                }
                
                swapSelectList(i, j);
            }
            
            if (selectNum > 1 && selectList[0] == oldSelectIndex) {
                swapSelectList(0, selectNum - 1);
            }
        }
    }
    
    /// <summary>
    /// 指定要素の入れ替え
    /// </summary>
    private void swapSelectList(int i, int j)
    {
        int tmpIndex = selectList[i];
        selectList[i] = selectList[j];
        selectList[j] = tmpIndex;
    }
}
