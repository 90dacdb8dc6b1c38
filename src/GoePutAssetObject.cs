/*
 * Loads a prefab from an asset bundle by putAssetObjectPath and instantiates it as a child with
 * zero local offset and rotation. DeleteAssetObject destroys that instance and releases the bundle
 * objects held for this GameObject. CreateAssetObject must run as a coroutine and finish first for
 * the instance to exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoePutAssetObject")]
public class GoePutAssetObject : MonoBehaviour {

	public string putAssetObjectPath;
	private GameObject assetObject;

    void OnDrawGizmos()
    {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(this.transform.position, 1.0f);
    }

	public IEnumerator CreateAssetObject()
	{
		// A null or empty path ends the coroutine without loading or creating anything.
		if(string.IsNullOrEmpty(putAssetObjectPath)) {
			yield break;
		}

		Transform myTransform = this.transform;
		GameObject myGameObject = this.gameObject;
		Vector3 pos = myTransform.position;

		// Load
		yield return this.StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(myGameObject, putAssetObjectPath, false));
		GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, putAssetObjectPath) as GameObject;

		// Instantiate
		if(prefab) {
			this.assetObject = MonoBehaviour.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
			Transform t = this.assetObject.transform;
			t.parent = myTransform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
		}

		yield break;

	}

	public void DeleteAssetObject()
	{
		if(this.assetObject)
		{
			MonoBehaviour.Destroy(this.assetObject);
			this.assetObject = null;
		}

		BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);
	}

}
