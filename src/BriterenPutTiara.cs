/*
 * Spawns a tiara pickup at a random point within a marker's collider and registers it with the
 * battle manager as a coin unit. Awake sets a default asset path, which SetTiaraAssetPath can
 * later replace with a non-empty one. CreateTiara loads that asset bundle object, instantiates it
 * and passes the wave and index to its controller.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenPutTiara")]
[ExecuteInEditMode]
public class BriterenPutTiara : MonoBehaviour
{
    //--------------------------------------------
    // ティアラアセットパス
    //--------------------------------------------
	string stageTiaraAssetPath;

    public GameObject myGameObject;
    public Transform myTransform;
    public Collider myCollider;

    void Awake()
    {
		// Assigned on every Awake, so a path set before Awake is overwritten.
		stageTiaraAssetPath = "P_Common:StageTiara";
    }

    void Update() {}

	void OnDrawGizmos() {
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere( transform.position , 1);
	}
    /// <summary>
    /// エディタ初期化:アセットバンドルへの登録
    /// </summary>
    void editorSetup()
    {
        myGameObject = gameObject;
        myTransform = transform;
        myCollider = GetComponent<Collider>();
        if (myCollider) { myCollider.isTrigger = true; }
        gameObject.layer = 2;
    }

	/// <summary>
	/// ティアラ作成.
	/// </summary>
	public IEnumerator CreateTiara( int waveIndex, int index )
	{
		// ランダムポップ座標を取得。
		Vector3 putpos = choisePopPosition();
		// 作成待ち。
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( myGameObject,stageTiaraAssetPath,false ) );
		// ティアラPrefab作成。
		GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject,stageTiaraAssetPath ) as GameObject;
		// If the load yields no GameObject, nothing is spawned.
		if( prefab )
		{
			GameObject obj = Object.Instantiate( prefab , putpos, Quaternion.identity ) as GameObject;
			NorvaLixManager.Instance.AddBattleObject( obj, NorvaLix.UnitType.Coin );
			// The prefab must carry BriterenCoinBattleController2, which receives the coin index
			// and wave index.
			BriterenCoinBattleController2 bc = obj.GetComponent<BriterenCoinBattleController2>();

			// ステージコントローラからスキル設定など
			bc.coinIndex = index;
			bc.waveIndex = waveIndex;
		}
	}

	public void SetTiaraAssetPath(string assetPath)
	{
		// Empty paths are ignored and the previous path is kept.
		if (string.IsNullOrEmpty(assetPath))
		{
			return;
		}
		stageTiaraAssetPath = assetPath;
	}

	/// <summary>
	/// ポップ座標を選定.
	/// </summary>
	Vector3 choisePopPosition()
	{
		// Uses the same box or sphere selection as the other markers, starting from myTransform
		// and with x zeroed.
		Vector3 putpos = myTransform.position;
		if (myCollider) {
			if( myCollider is BoxCollider ){
				BoxCollider bcon = myCollider as BoxCollider;
				Vector3 rand = bcon.center + new Vector3(UnityEngine.Random.Range(-bcon.size.x / 2.0f, bcon.size.x / 2.0f),
				                                         UnityEngine.Random.Range(-bcon.size.y / 2.0f, bcon.size.y / 2.0f),
				                                         UnityEngine.Random.Range(-bcon.size.z / 2.0f, bcon.size.z / 2.0f));
				putpos = myTransform.TransformPoint(rand);
			} else if( myCollider is SphereCollider ){
				SphereCollider scon = myCollider as SphereCollider;
				Vector3 randcenter = myTransform.TransformPoint(scon.center);
				Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f,360.0f),Vector3.right);
				Vector3 rand = rot * Vector3.up * scon.radius;
				putpos = randcenter + rand;
			}
		}
		putpos.x = 0;
		return putpos;
	}
}
