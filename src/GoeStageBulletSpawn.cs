/*
 * Spawns copies of a prefab at random points inside a box around this object, at random intervals,
 * and reuses finished ones from a pool. Enabling starts the spawn coroutine and disabling stops
 * it. Each spawn places the object, gives it a random direction and, if it carries a
 * GoeTransformController, sends it along a straight path whose end calls Complete, which moves it
 * from the active list into the pool. StartTimeStop and EndTimeStop hold the spawn loop and pause
 * or resume particles and iTween motion on active objects.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

/// <summary>
/// 弾の発射コントローラー用
/// </summary>
public class GoeStageBulletSpawn : MonoBehaviour
{
    //spawnする対象
    public GameObject bulletPrefab;
    //表示可能エリア
    public Vector3 spawnArea = Vector3.zero;
    //表示時間
    public float bulletDestroyTime = 3;
    //スポーンする回数（負の値なら無制限）
    public int spawnCount = 10;
    //発射角度
    public Vector3 spawnRandomAngleMin;
    /// <summary>
    /// Per-axis min and max of a random Euler offset applied on top of this object's rotation.
    /// </summary>
    public Vector3 spawnRandomAngleMax;
    //進む距離
    public Vector2 moveLengthMinMax;
    //発射間隔
    public Vector2 spawnIntervalMinMax;
    //スポーンされているオブジェクト
    private List<GameObject> spawnObjects = new List<GameObject>();
    //使い終わって、プールされているオブジェクト
    private List<GameObject> poolObjects = new List<GameObject>();
    //自身のトランスフォーム（キャッシュ対策
    private Transform myTransform;
    
    /// <summary>
    /// While true, the spawn loop waits frame by frame without counting.
    /// </summary>
    private bool isTimeStop;



    void OnDrawGizmosSelected()
    {
        // Drawing in local space makes the box follow position, rotation and scale; spawnArea is
        // the full size, matching the half-range used in CalcSpawnPosRot.
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(Vector3.zero, spawnArea);
        Gizmos.matrix = Matrix4x4.identity;
    }

    //ゲームスタートした時
    void Awake()
    {
        //自身のトランスフォーム（キャッシュ対策
        myTransform = transform;

        isTimeStop = false;
    }

    void Start()
    {

    }


    void Update()
    {

    }

    /// <summary>
    /// 有効になったとき　→　スポーン開始
    /// </summary>
    void OnEnable()
    {
        //スポーン開始
        StartCoroutine(startSpawnLoop());
    }

    /// <summary>
    /// Stopping the coroutine ends the loop; re-enabling starts a fresh loop with its count back at
    /// 0.
    /// </summary>
    void OnDisable()
    {
        //スポーン停止
        StopAllCoroutines();
    }

    /// <summary>
    /// 生成開始
    /// </summary>
    /// <returns></returns>
    IEnumerator startSpawnLoop()
    {
        int count = 0;
        // A negative spawnCount loops forever, 0 spawns nothing, and 10 gives ten spawns; the
        // count also rises when Spawn returns early for a missing prefab.
        while (count < spawnCount || spawnCount < 0)
        {
            //タイムストップ中
            while(isTimeStop == true)
            {
                //その場で待たせておく
                yield return null;
            }

            //スポーン
            Spawn();

            //次のスポーンタイミングまで停止
            float itime = Random.Range(spawnIntervalMinMax.x, spawnIntervalMinMax.y);
            // A non-positive interval still waits one frame, so the loop always yields.
            if(itime > 0)
                yield return new WaitForSeconds(itime);
            else
                yield return null;
            count++;
        }
    }

    /// <summary>
    /// 生成
    /// </summary>
    void Spawn()
    {
        if (bulletPrefab == null)
        {
            //対象が未設定
            return;
        }

        Vector3 pos;
        Quaternion rot;

        CalcSpawnPosRot(out pos, out rot);

        GameObject myObj = null;
        //プールにあれば使いまわす
        if (poolObjects.Count > 0)
        {
            // Pooled objects are taken from the end of the list, reactivated and moved to the new
            // spot.
            myObj = poolObjects[poolObjects.Count - 1];
            poolObjects.RemoveAt(poolObjects.Count - 1);
            myObj.SetActive(true);
            myObj.transform.position = pos;
            myObj.transform.rotation = rot;

            //パーティクルを再生し直す
            ParticleSystem[] partics = myObj.GetComponentsInChildren<ParticleSystem>();
            // Particles are stopped and played again so a reused effect starts over.
            if (partics != null)
            {
                for (int i = 0; i < partics.Length; i++)
                {
                    partics[i].Stop();
                    partics[i].Play();
                }
            }
        }
        else
        {
            myObj = Instantiate(bulletPrefab, pos, rot) as GameObject;
        }

        if (myObj)
        {
            // Every spawned object is parented to this spawner and tracked in spawnObjects until
            // Complete returns it.
            myObj.transform.parent = myTransform;
            spawnObjects.Add(myObj);

            //GoeTransformControllerがあればそれで動かす
            GoeTransformController transController = myObj.GetComponent<GoeTransformController>();
            // The path runs from the spawn point along the rotated forward axis for a random
            // length, e.g. length 5 facing +x ends at pos plus (5, 0, 0).
            if (transController)
            {
                //移動量
                float length = Random.Range(moveLengthMinMax.x, moveLengthMinMax.y);
                //移動方向
                Vector3 vec = rot * Vector3.forward;
                //終了位置
                Vector3 endPos = pos + vec * length;

                // Initialize must follow these setters because it copies the positions and
                // completion target into its tween arguments.
                transController.SetFromAndToPosition(pos, endPos);
                transController.SetCompleteTarget(gameObject, "Complete");
                transController.Initialize();
                transController.RunProcess();
            }
        }
    }

    /// <summary>
    /// 位置と回転を計算
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    void CalcSpawnPosRot(out Vector3 pos, out Quaternion rot)
    {
        rot = myTransform.rotation;
        Vector3 angle = Vector3.zero;

        Vector3 tpos = Vector3.zero;
        // Range(-x, x) times 0.5 keeps the point within half the extent, e.g. spawnArea.x 4 gives
        // -2 to 2, matching the gizmo box.
        tpos.x = Random.Range(-spawnArea.x, spawnArea.x) * 0.5f;
        tpos.y = Random.Range(-spawnArea.y, spawnArea.y) * 0.5f;
        tpos.z = Random.Range(-spawnArea.z, spawnArea.z) * 0.5f;
        // TransformPoint turns the local point into a world point, including this object's scale.
        pos = myTransform.TransformPoint(tpos);

        Vector3 trot = Vector3.zero;
        angle.x = Random.Range(spawnRandomAngleMin.x, spawnRandomAngleMax.x);
        angle.y = Random.Range(spawnRandomAngleMin.y, spawnRandomAngleMax.y);
        angle.z = Random.Range(spawnRandomAngleMin.z, spawnRandomAngleMax.z);
        Quaternion qrot = Quaternion.Euler(angle);
        // The random offset is applied in the local frame after this object's rotation.
        rot = rot * qrot;
    }

    /// <summary>
    /// 移動終了
    /// </summary>
    /// <param name="param"></param>
    void Complete(UnityEngine.Object param)
    {
        // The parameter is the bullet's own game object, which its transform controller passes on
        // completion.
        GameObject _go = param as GameObject;

        // The bullet is deactivated and pooled for the next Spawn to reuse.
        spawnObjects.Remove(_go);
        _go.SetActive(false);
        poolObjects.Add(_go);
    }

    /// <summary>
    /// タイムストップ開始時
    /// </summary>
    public virtual void StartTimeStop()
    {
        isTimeStop = true;
        // Holding isTimeStop also halts the spawn loop at its next check.
        PauseParticle(true);
    }

    /// <summary>
    /// タイムストップ終了時
    /// </summary>
    public virtual void EndTimeStop()
    {
        isTimeStop = false;
        PauseParticle(false);
    }

    /// <summary>
    /// タイムストップ処理
    /// </summary>
    /// <param name="sw"></param>
    private void PauseParticle(bool sw)
    {
        // Only tracked active objects are paused; pooled ones are already inactive.
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            GameObject obj = spawnObjects[i];
            if (obj)
            {
                //パーティクル
                ParticleSystem[] partics = obj.GetComponentsInChildren<ParticleSystem>();
                if (partics != null)
                {
                    //再生中のパーティクル
                    for (int j = 0; j < partics.Length; j++)
                    {
                        if (sw)
                            partics[j].Pause();
                        else
                            partics[j].Play();
                    }
                }
                //アニメーション
                if (sw)
                    iTween.Pause(obj, true);
                else
                    iTween.Resume(obj, true);
            }
        }
    }
}
