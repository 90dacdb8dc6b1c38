using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 特別アイテムBGM: a princess accessory with its own music (mst_special_item_bgms: item_id,
/// bgm) plays that music on the world map instead of the map's BGM. The accessories are those of
/// the deck given, else of the deck in use.
/// </summary>
public class GoeSpecialItemBGMManager : MonoBehaviour
{
	private static GoeSpecialItemBGMManager instance;

	public static GoeSpecialItemBGMManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeSpecialItemBGMManager)) as GoeSpecialItemBGMManager;
			}
			return instance;
		}
	}

	public float BgmVolume = 0.5f;
	/// <summary>The longest random wait before the music starts.</summary>
	public float MaxRandomDelay = 1.0f;

	/// <summary>BGM of each special accessory.</summary>
	private Dictionary<int, string> itemBgm = new Dictionary<int, string>();

	/// <summary>
	/// Reads the accessories that have their own music.
	/// </summary>
	public void InitData()
	{
		itemBgm.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_special_item_bgms");
		if (table == null)
		{
			return;
		}
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			itemBgm[table.GetIntFromIndex(i, "item_id")] = table.GetStringFromIndex(i, "bgm");
		}
	}

	/// <summary>
	/// Plays the music of the first special accessory among princessAcceIds (the deck in use when
	/// null), else defaultBgm; after a random wait when use_random_delay is set.
	/// </summary>
	public void StartScpecialItemBGM(string defaultBgm, bool use_random_delay, int[] princessAcceIds = null)
	{
		StopAllBGMCoroutine();
		string bgm = defaultBgm;
		int count = (princessAcceIds != null) ? princessAcceIds.Length : GoeDynamicStatusManager.Instance.MaxPrincessAcceNum;
		for (int i = 0; i < count; i++)
		{
			int id = (princessAcceIds != null) ? princessAcceIds[i] : GoeUserStatusManager.Instance.GetPrincessAcceItemId(i);
			if (itemBgm.ContainsKey(id))
			{
				bgm = itemBgm[id];
				break;
			}
		}
		StartCoroutine(PlayBgm(bgm, use_random_delay ? Random.Range(0f, MaxRandomDelay) : 0f));
	}

	private IEnumerator PlayBgm(string bgm, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		GoeSoundManager2.Instance.PlayAssetBgm(bgm, BgmVolume);
	}

	public void StopAllBGMCoroutine()
	{
		StopAllCoroutines();
	}
}
