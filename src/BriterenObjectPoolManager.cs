using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// オブジェクトプール: copies of a prefab that are given back (Despawn, DestroyPooled) are kept
/// inactive and handed out again by the next CreatePooled or Spawn of the same prefab instead of
/// a new Instantiate. An object that did not come from the pool is destroyed when given back.
/// </summary>
public class BriterenObjectPoolManager : MonoBehaviour
{
	private static BriterenObjectPoolManager instance;

	public static BriterenObjectPoolManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(BriterenObjectPoolManager)) as BriterenObjectPoolManager;
			}
			return instance;
		}
	}

	/// <summary>Given-back copies by prefab.</summary>
	private Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
	/// <summary>The prefab of each copy the pool made.</summary>
	private Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	private GameObject Take(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		Stack<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject pooled = pool.Pop();
				if (pooled != null)
				{
					pooled.transform.position = position;
					pooled.transform.rotation = rotation;
					pooled.SetActive(true);
					return pooled;
				}
			}
		}
		GameObject obj = Instantiate(prefab, position, rotation) as GameObject;
		prefabOf[obj] = prefab;
		return obj;
	}

	/// <summary>
	/// A copy of prefab at the position for the owner (the object that makes it).
	/// </summary>
	public GameObject CreatePooled(GameObject owner, GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Take(prefab, position, rotation);
	}

	public GameObject CreatePooled(GameObject owner, GameObject prefab)
	{
		return Take(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	public GameObject Spawn(GameObject prefab)
	{
		return Take(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	/// <summary>
	/// Makes count copies of prefab ahead of use; they wait in the pool, inactive when inactive is
	/// set.
	/// </summary>
	public void PrePooled(GameObject prefab, int count, bool inactive)
	{
		List<GameObject> made = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			made.Add(Take(prefab, prefab.transform.position, prefab.transform.rotation));
		}
		foreach (GameObject obj in made)
		{
			GiveBack(obj, inactive);
		}
	}

	public void Despawn(GameObject obj)
	{
		GiveBack(obj, true);
	}

	public void Despawn(GameObject obj, float delay)
	{
		StartCoroutine(DespawnLater(obj, delay));
	}

	private IEnumerator DespawnLater(GameObject obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		Despawn(obj);
	}

	public void DestroyPooled(GameObject obj)
	{
		GiveBack(obj, true);
	}

	private void GiveBack(GameObject obj, bool inactive)
	{
		if (obj == null)
		{
			return;
		}
		GameObject prefab;
		if (!prefabOf.TryGetValue(obj, out prefab))
		{
			Destroy(obj);
			return;
		}
		Stack<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new Stack<GameObject>();
			pools[prefab] = pool;
		}
		if (pool.Contains(obj))
		{
			return;
		}
		if (inactive)
		{
			obj.SetActive(false);
		}
		pool.Push(obj);
	}
}
