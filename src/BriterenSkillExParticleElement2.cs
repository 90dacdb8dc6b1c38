/*
 * Spawns particleName as a pooled object at the element's position plus offsetX, rotated like the
 * element unless rotationFix is set. It can also attach the effect to a tracer that follows a link
 * target, the avatar or the skill manager. The instance id of each spawned effect goes into
 * effIds. When particleFadeoutAtTheDestroy is set, OnDestroy looks those ids up and fades the
 * effects out.
 */
using NorvaLix;
using System.Collections;
using UnityEngine;

/// <summary>
/// BriterenSkillExParticleElement2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillExParticleElement2")]
public class BriterenSkillExParticleElement2 : BriterenSkillBaseElement2
{
    #region serializable fields
    public string particleName;             //パーティクル名

    public NorvaLix.LinkMode linkMode;     //リンクモード

    public Transform linkTarget;            //リンクターゲット

    public string linkNodeName;             //ボーン指定

    public float offsetX;                   //Ｘオフセット

    public bool rotationFix;                //回転を固定する
    #endregion
    #region private fields
    /// <summary>
    /// Grows by one for each spawned effect and is read only in OnDestroy.
    /// </summary>
    private ArrayList effIds = new ArrayList();
    #endregion
    /// <summary>
    /// 破壊時にパーティクルをフェードアウトさせるかどうか
    /// </summary>
    public bool particleFadeoutAtTheDestroy = false;
    /// <summary>
    /// 破壊時に呼ばれる処理
    /// </summary>
    private void OnDestroy()
    {
        // Ids whose particle manager can no longer be found are skipped.
        if (GoeSkillPoolManager.Instance && particleFadeoutAtTheDestroy)
        {
            foreach (int id in effIds)
            {
                BriterenParticleManager ps = GoeSkillPoolManager.Instance.GetParticleManager(id);
                if (ps)
                {
                    ps.RunFadeOut();
                }
            }
        }
    }
    /// <summary>
    /// 使用する patch data の取得
    /// </summary>
    /// <param name="abnames"></param>
    public override void GetAssetBundles(ArrayList abnames)
    {
        abnames.Add(particleName);
    }

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        if (recoveryFlag)
        {
            return;
        }

        // Spawns on each run until onceFlag is set; an empty name spawns nothing.
        if (!string.IsNullOrEmpty(particleName) && !onceFlag)
        {
            playParticle();
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void EndElement()
    {
    }

    /// <summary>
    /// パーティクルの再生
    /// </summary>
    private void playParticle()
    {
        // The asset is looked up through the parent skill's game object, which is also passed to
        // the pool when the effect is created.
        GameObject particle = BriterenPatchManager.Instance.GetAssetBundleObject(parentSkill.myGameObject, particleName) as GameObject;
        if (particle)
        {
            // offsetX is added along world x, not along the element's facing.
            Vector3 pos = myTransform.position +
                          new Vector3(offsetX, 0, 0);

            Quaternion qua;
            if (rotationFix)
            {
                qua = Quaternion.identity;
            }
            else
            {
                qua = myTransform.rotation;
            }

            GameObject effGObj = BriterenObjectPoolManager.Instance.CreatePooled(parentSkill.myGameObject, particle, pos, qua);
            if (effGObj)
            {
                // Tracing needs a link mode other than None, a skill manager and a tracer
                // component on the effect.
                if (linkMode != LinkMode.None && parentSkillManagerScr)
                {
                    GoeObjectTracer2 tracer = effGObj.GetComponent<GoeObjectTracer2>();
                    if (tracer)
                    {
                        // Target order: the explicit linkTarget first, then the manager's avatar,
                        // then the manager's transform.
                        if (linkTarget != null)
                        {
                            tracer.SetTraceTarget(linkTarget, myTransform, linkMode, linkNodeName, true, offsetX, rotationFix);
                        }
                        else
                        {
                            BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
                            if (avatar)
                            {
                                tracer.SetTraceTarget(parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, true, offsetX, rotationFix);
                            }
                            else
                            {
                                tracer.SetTraceTarget(parentSkillManagerScr.myTransform, myTransform, linkMode, linkNodeName, true, offsetX, rotationFix);
                            }
                        }
                    }
                }

                // The spawned object's instance id, used as the key for GetParticleManager in
                // OnDestroy.
                effIds.Add(effGObj.GetInstanceID());
            }
        }
    }

    /// <summary>
    /// レイヤー設定
    /// </summary>
    /// <param name="obj"></param>
    private void setInvisibleLayer(GameObject obj)
    {
        int invisibleLayer = 21; //particle2Dレイヤーに描画する

        // Includes obj itself, since GetComponentsInChildren also returns the root's own
        // Transform.
        Transform[] trans = obj.GetComponentsInChildren<Transform>();
        foreach (Transform tr in trans)
        {
            tr.gameObject.layer = invisibleLayer;
        }

        obj.layer = invisibleLayer;
    }
}
