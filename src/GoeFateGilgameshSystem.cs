/*
 * Serializable holder with one prefab field; getAssetBundleNames adds no names.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ギルの制御システム
/// </summary>
[System.Serializable]
public class GoeFateGilgameshSystem
{
	public	GameObject	houguPrefab ;
	
	public	void	getAssetBundleNames( ArrayList abnames )
	{
	}
}
