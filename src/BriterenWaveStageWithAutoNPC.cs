/*
 * Adds helper NPCs to the wave stage. A serialized list of prefabs is both requested as asset
 * bundles, by name, and searched by name when CreateAutoNPC is asked for one. A match is loaded
 * from its bundle, taken from the object pool at the notice target's height, attached under the
 * battle objects node, and aimed at that target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenWaveStageWithAutoNPC : BriterenWaveStage
{
    #region Fields
    [SerializeField]
    [Header("BriterenWaveStageWithAutoNPCParameters")]
    private List<GameObject> m_AutoNPCGameObjects = null;

    private GameObject m_MyGameObject = null;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Cached as the owner object for bundle lookups and pooled creation.
        m_MyGameObject = gameObject;
    }

    protected override void getAssetBundleNames(ArrayList assetBundleNames)
    {
        base.getAssetBundleNames(assetBundleNames);

        // Null entries and empty names are skipped. Every other name is requested in addition to
        // the base stage's bundles.
        for (var i = 0; i < m_AutoNPCGameObjects.Count; i++)
        {
            if (m_AutoNPCGameObjects[i] == null)
            {
                continue;
            }
            if (!string.IsNullOrEmpty(m_AutoNPCGameObjects[i].name))
            {
                assetBundleNames.Add(m_AutoNPCGameObjects[i].name);
            }
        }
    }

    #region AutoNPC
    /// <summary>
    /// notice.Key is the target and notice.Value is the helper name. Returns null whenever any step
    /// fails.
    /// </summary>
    public override BriterenAutoNPCController CreateAutoNPC(KeyValuePair<NorvaLixController2, string> notice, float positionZ)
    {
        // ネタが設定されていない場合は処理しない
        if (notice.Key == null || string.IsNullOrEmpty(notice.Value))
        {
            return null;
        }

        // 設定されたネタリストを検索
        if (m_AutoNPCGameObjects != null)
        {
            var found = m_AutoNPCGameObjects.Find(
                (GameObject go) =>
                {
                    // Matching is an exact, case-sensitive comparison of the object name with
                    // notice.Value.
                    return go != null && go.name.Equals(notice.Value);
                }
            );

            // ネタが見つからなかった場合は何もしない
            if (found != null)
            {
                // アセットバンドルからリソースを取得
                var prefab = BriterenPatchManager.Instance.GetAssetBundleObject(m_MyGameObject, notice.Value) as GameObject;
                if (prefab != null)
                {
                    // ネタプレハブを生成して戻す
                    var created = BriterenObjectPoolManager.Instance.CreatePooled(m_MyGameObject, prefab, new Vector3(0f, notice.Key.myTransform.position.y, positionZ), Quaternion.identity);
                    if (created != null)
                    {
                        // 生成したネタの親をゲームのバトルオブジェクトにつけとく
                        created.transform.parent = NorvaLixManager.Instance.battleObjectsNode;

                        // ネタの最初にくるターゲットを設定する
                        var firstATController = created.GetComponent<BriterenAutoNPCController>();
                        if (firstATController != null)
                        {
                            firstATController.Target = notice.Key;
                            // Returns the same controller that was just given its target.
                            return created.GetComponent<BriterenAutoNPCController>();
                        }
                    }
                }
            }
        }

        return null;
    }
    #endregion
}
