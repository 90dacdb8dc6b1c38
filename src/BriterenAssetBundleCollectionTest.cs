/*
 * Supplies the inspector-set testAssetBundlePaths as the names the base class collects, serializes
 * and loads automatically; null adds nothing.
 */
using UnityEngine;
using System.Collections;

public class BriterenAssetBundleCollectionTest : BriterenAssetBundleCollection
{
	// 使用するアセットバンドルのパス名
	public string[] testAssetBundlePaths;


	// アセットバンドルのパス名を返し、自動でそれらはLoadされる。
	protected override void getAssetBundleNames( ArrayList abnames )
	{
		if ( testAssetBundlePaths != null ) foreach( string abname in testAssetBundlePaths ) abnames.Add( abname );
	}

}
