/*
 * Finds a nearby unit that carries one of the inherited targetBuffTypes and runs the inherited
 * RemoveBuff on that unit instead of on the executor. SearchAndRemoveTarget asks
 * NorvaLixManager.SearchUnit for unit IDs around this element's position and resolves them to
 * battle controllers through GoeSkillPoolManager. It returns the first running one, in list order,
 * that holds a listed buff. When no such unit is found, RemoveBuff receives null and plays neither
 * result skill.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル実行者の周囲キャラを検索し、バフを解除する
/// </summary>
[AddComponentMenu( "ZenviTia/Kerihime2/Skill/Buff/BriterenSkillBuffSearchAndRemoveElement" )]
public class BriterenSkillBuffSearchAndRemoveElement : BriterenSkillBuffRemoveElement
{
    [SerializeField]
    private NorvaLixManager.SearchUnitAreaMode areaMode;     // 検索エリア.四角か円か
    [SerializeField]
    private bool searchPlayer = false;                      // プレイヤー検索をするか
    [SerializeField]
    private bool searchEnemy = false;                       // エネミー検索をするか
    [SerializeField]
    private bool searchCoin = false;                        // コイン検索をするか
    [SerializeField]
    private bool searchItem = false;                        // アイテム検索をするか
    /// <summary>
    /// Box extent, used outside Sphere mode.
    /// </summary>
    [SerializeField]
    private Vector3 areaSize = Vector3.one;                 // 検索範囲（ローカルサイズ）
    /// <summary>
    /// Used only in Sphere mode.
    /// </summary>
    [SerializeField]
    private float areaRadius = 10;                          // 検索半径
    [SerializeField]
    private NorvaLixManager.SearchUnitSortMode sortMode = NorvaLixManager.SearchUnitSortMode.MinLength; // 検索ソートモード

    public NorvaLixManager.SearchUnitAreaMode AreaMode
    {
        get
        {
            return areaMode;
        }
    }

    /// <summary>
    /// 実行処理
    /// </summary>
    public override void RunElement()
    {
        if ( onceFlag )
        {
            // 発動済み
            return;
        }
        if ( recoveryFlag )
        {
            // 戻りタイミング？
            return;
        }

        NorvaLixController2 targetBC = SearchAndRemoveTarget();
        RemoveBuff( targetBC );
    }

    #region private methods

    /// <summary>
    /// 検索による解除対象探索
    /// バフを持っている対象の検索
    /// </summary>
    private NorvaLixController2 SearchAndRemoveTarget()
    {
        // 検索を実施
        Vector3 searchSize = areaSize;
        // In Sphere mode the radius is passed in x, with the other axes zeroed.
        if ( areaMode == NorvaLixManager.SearchUnitAreaMode.Sphere )
        {
            searchSize = Vector3.zero;
            searchSize.x = areaRadius;
        }

        // The element's own position fills both position arguments; sortMode, MinLength by
        // default, decides the order of the returned IDs.
        List<int> hitList = NorvaLixManager.Instance.SearchUnit(
            areaMode, myTransform.position, searchSize, myTransform.position, sortMode,
            searchPlayer, searchEnemy, searchCoin, searchItem );

        if ( hitList == null || hitList.Count <= 0 )
        {
            // 検索ヒット無し
            return null;
        }

        // The first qualifying hit wins, so the sort order picks the unit when several qualify;
        // missing or non-running controllers are skipped.
        for ( int index = 0; index < hitList.Count; ++index )
        {
            // 検査対象の取得
            NorvaLixController2 hitBC = GoeSkillPoolManager.Instance.GetBattleController( hitList[index] );
            if ( hitBC == null )
            {
                continue;
            }
            if ( !hitBC.IsRunning() )
            {
                continue;
            }

            // Holding any one of the listed types is enough; the buff is only found here, and
            // removal happens later in RemoveBuff.
            for ( int buffTypeIndex = 0; buffTypeIndex < targetBuffTypes.Length; ++buffTypeIndex )
            {
                if ( hitBC.GetBuff( targetBuffTypes[buffTypeIndex] ) == null )
                {
                    continue;
                }

                return hitBC;
            }
        }

        return null;
    }

    #endregion
}
