/*
 * Serializable data holders: one placed enemy's asset name, stats, scale and put percentage, plus
 * an array of these per rank.
 */
using System;

[Serializable]
public class BriterenPutEnemyData
{
    public string enemyAssetName;
    public float enemyDef;
    public float putPercent = 100;
    // 配置エネミー能力変更用.
    public float enemyHp = 1;
    public float enemyAtk = 1;
    public float enemyScale = 1;
}

[Serializable]
public class BriterenPutEnemyRankData
{
    public BriterenPutEnemyData[] putEnemyDatas;
}
