/*
 * Places a stage item at a random point within a marker's collider and registers it with the
 * battle manager. The item's asset path is resolved from putItemType in Awake, or supplied later
 * by SetItemAssetPath when the type matches. CreateItem runs only with both a type and a path. In
 * the editor, gizmos color the marker by item type.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenPutItem2")]
[ExecuteInEditMode]
public class BriterenPutItem2 : MonoBehaviour
{
    //--------------------------------------------
    // ステージにおいて置けるアイテムタイプ
    //--------------------------------------------
	public NorvaLix.StageItem putItemType = NorvaLix.StageItem.None;

	// アイテムアセットパス
	string stageItemAssetPath = string.Empty;

	/// <summary>
	/// Set by editorSetup; CreateItem passes it to the asset bundle load and fetch calls.
	/// </summary>
	public GameObject myGameObject;

    public Transform myTransform;
    public Collider myCollider;

    void Awake()
    {
		// Fills the path only when the manager exists and no path is set yet, so a path given
		// earlier by SetItemAssetPath is kept.
		if (NorvaLixManager.Instance != null && string.IsNullOrEmpty(stageItemAssetPath))
		{
			stageItemAssetPath = NorvaLixManager.Instance.GetStageItemAssetPath(putItemType);
		}
    }
    void Update() {}

	void OnDrawGizmos() {
		// Types without a case keep the previous Gizmos color.
		switch(putItemType)
		{
			case(NorvaLix.StageItem.None) :
				Gizmos.color = Color.gray;
			break;
			case(NorvaLix.StageItem.SweetsItem) :
			case(NorvaLix.StageItem.Shield) :
			case(NorvaLix.StageItem.ChangeAttribute) :
			case(NorvaLix.StageItem.Revive) :
				Gizmos.color = Color.green;
			break;
			case(NorvaLix.StageItem.HeartItem) :
				Gizmos.color = Color.magenta;
			break;
			case(NorvaLix.StageItem.DeadHeartItem) :
				Gizmos.color = Color.magenta;
			break;
			case(NorvaLix.StageItem.BigHeartItem) :
				Gizmos.color = Color.magenta;
			break;
		}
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
    /// アイテム作成.
    /// </summary>
    public IEnumerator CreateItem( int itemIndex )
    {
		// A None type or an unresolved path logs an error and creates nothing.
		if( putItemType == NorvaLix.StageItem.None || string.IsNullOrEmpty(stageItemAssetPath) )
        {
			Debug.LogError("failed create item itemIndex->" + itemIndex + " putItemType->" + putItemType + " stageItemAssetPath->" + stageItemAssetPath );
            yield break;
        }
		
        // ランダムポップ座標を取得。
        Vector3 putpos = choisePopPosition();
        // 作成待ち。
        yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( myGameObject,stageItemAssetPath,false ) );
        // ポーションPrefab作成。
        GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject,stageItemAssetPath ) as GameObject;
        // If the load yields no GameObject, nothing is spawned.
        if( prefab )
        {
			GameObject obj = Object.Instantiate( prefab , putpos, Quaternion.identity ) as GameObject;
			NorvaLixManager.Instance.AddBattleObject( obj, NorvaLix.UnitType.Item );
            // The prefab is expected to carry GoeItemBattleController2, which receives the item
            // index and asset path.
            GoeItemBattleController2 bc = obj.GetComponent<GoeItemBattleController2>();

            // ステージコントローラからスキル設定など
            bc.itemIndex = itemIndex;
			bc.SetItemAssetPath(stageItemAssetPath);
        }
    }

	public void SetItemAssetPath(NorvaLix.StageItem itemType, string assetPath)
	{
		// Ignored when the type differs from this marker's type or the path is empty.
		if (putItemType.Equals(itemType) && !string.IsNullOrEmpty(assetPath))
		{
			stageItemAssetPath = assetPath;
		}
	}

	/// <summary>
	/// ポップ座標を選定.
	/// </summary>
	Vector3 choisePopPosition()
	{
		// Uses the same box or sphere selection as the enemy marker with x set to 0, but starts
		// from myTransform, so editorSetup must have set it.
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
