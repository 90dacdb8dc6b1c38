/*
 * Spawns one stage coin inside this object's collider. CreateCoin picks the asset path by coin
 * type, waits for the bundle load, instantiates the prefab, registers it with the battle manager,
 * and stamps it with wave and coin indices. SetCoinAssetPath replaces the per-type defaults that
 * Awake fills in. choisePopPosition picks a random point in a box or on a circle around a sphere's
 * centre, then forces x to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoePutCoin2")]
[ExecuteInEditMode()]
public class GoePutCoin2 : MonoBehaviour {

	private NorvaLix.StageCoin putCoinType;

	private string stageACoinAssetPath;
	private string stageBCoinAssetPath;

	public GameObject myGameObject;
	public Transform myTransform;
	public Collider myCollider;

	void Awake()
	{
		// Only empty paths get defaults, so a path set through SetCoinAssetPath before Awake is
		// kept.
		if(string.IsNullOrEmpty(this.stageACoinAssetPath))	{
			this.stageACoinAssetPath = "P_Common:StageCoinA";
		}
		if(string.IsNullOrEmpty(this.stageBCoinAssetPath))	{
			this.stageBCoinAssetPath = "P_Common:StageCoinB";
		}
	}

	void Update()
	{
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(this.transform.position, 1.0f);
	}

	private void editorSetup()
	{
		this.myGameObject = this.gameObject;
		this.myTransform = this.transform;
		this.myCollider = this.GetComponent<Collider>();
		if(this.myCollider) {
			this.myCollider.isTrigger = true;
		}
		
		this.gameObject.layer = 2; //Ignore Raycast
	}

	public IEnumerator CreateCoin(NorvaLix.StageCoin cointype, int waveIndex, int coinIndex)
	{
		// 配置なし.
		if(cointype == NorvaLix.StageCoin.None) {
			yield break;
		}
		
		this.putCoinType = cointype;

		Vector3 pos = this.choisePopPosition();

		// アセットPath取得
		string assetPath = null;
		switch(this.putCoinType) {
		case NorvaLix.StageCoin.TypeA:
			assetPath = this.stageACoinAssetPath;
			break;
		case NorvaLix.StageCoin.TypeB:
			assetPath = this.stageBCoinAssetPath;
			break;
		}

		// Load
		yield return this.StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.myGameObject, assetPath, false));
		GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetPath) as GameObject;

		// Instantiate
		if(prefab) {
			GameObject obj = MonoBehaviour.Instantiate (prefab, pos, Quaternion.identity) as GameObject;

			NorvaLixManager.Instance.AddBattleObject(obj, NorvaLix.UnitType.Coin);

			BriterenCoinBattleController2 bc = obj.GetComponent<BriterenCoinBattleController2>();

			// Each spawned coin carries its wave and coin index for later identification by its
			// controller.
			bc.coinIndex = coinIndex;
			bc.waveIndex = waveIndex;
		}

		yield break;
	}

	public void SetCoinAssetPath(NorvaLix.StageCoin coinType, string assetPath)
	{
		// An empty path is ignored, so the previous path for that type stays in use.
		if(string.IsNullOrEmpty(assetPath)) {
			return;
		}

		switch(coinType) {
		case NorvaLix.StageCoin.TypeA:
			this.stageACoinAssetPath = assetPath;
			break;
		case NorvaLix.StageCoin.TypeB:
			this.stageBCoinAssetPath = assetPath;
			break;
		}
	}

	private Vector3 choisePopPosition()
	{
		Vector3 pos = this.myTransform.position;
		
		if(this.myCollider) {
			if(this.myCollider as BoxCollider) {
				BoxCollider col = this.myCollider as BoxCollider;
				// The offset is uniform inside the box in local space, so TransformPoint applies
				// this object's rotation and scale. For example, size x = 4 gives a local x in
				// [-2, 2].
				Vector3 rp = col.center + new Vector3(Random.Range(-col.size.x/2.0f, col.size.x/2.0f),
				                                      Random.Range(-col.size.y/2.0f, col.size.y/2.0f),
				                                      Random.Range(-col.size.z/2.0f, col.size.z/2.0f));
				pos = this.myTransform.TransformPoint(rp);
			} else if(this.myCollider as SphereCollider) {
				SphereCollider col = this.myCollider as SphereCollider;
				Vector3 orgp = this.myTransform.TransformPoint(col.center);
				// A random rotation about the x axis swings the up vector, placing the point on a
				// circle of col.radius in the y-z plane around the world centre. The radius is not
				// scaled by the transform.
				Quaternion rq = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.right);
				Vector3 rp = rq * Vector3.up * col.radius;
				pos = orgp + rp;
			}
		}
		
		// x is forced to 0 for every case, including when no collider is set and the object's own
		// position is used.
		pos.x = 0.0f;
		
		return pos;
	}

}
