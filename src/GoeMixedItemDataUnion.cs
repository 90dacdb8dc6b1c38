/*
 * Holds one synthesis recipe's union data: ids, the required coin, twelve material slots and a
 * list of great-success entries, and decides whether the recipe can be run. The update methods
 * fill these fields from the mst_item_unions row for a recipe id and take effect text and icon
 * from mst_princess_datas. They then call setCoinActive with the player's gold and fill each
 * material slot. The is* checks only read the stored state, so they reflect the last update;
 * isGouseiActive combines the union fields, the cached coin flag and the active materials.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


/**
@brief ユニオン情報管理
*/
[System.Serializable]
public class GoeMixedItemDataUnion
{
	public int union_id;
	public int rid;
	public GoeMixedDaiseikouDataList daiseikouDataList;
	public int need_coin;
	/// <summary>
	/// Coin still missing after the last setCoinActive call, or zero when enough is held.
	/// </summary>
	public long need_coin_player_num;
	public bool need_coin_active;
	public GoeMixedMaterial[] material;
	public GoeMixedScene MixedScene;
	/// <summary>
	/// _MAX (12) sizes the material array, and slot nI reads the columns mid_{nI+1} and
	/// mnum_{nI+1}.
	/// </summary>
	public enum MaterialInfo
	{
		_00,
		_01,
		_02,
		_03,
		_04,
		_05,
		_06,
		_07,
		_08,
		_09,
		_10,
		_11,

		_MAX,
	};
	public string mstItemUnionsName = "mst_item_unions";

	public GoeMixedItemDataUnion()
	{
		union_id = 0;
		rid = 0;
		need_coin = 0;
		need_coin_player_num = 0;
		need_coin_active = false;
		// Every slot gets an object, so the update loop and the checks can fill and read them in
		// place.
		material = new GoeMixedMaterial[(int)MaterialInfo._MAX];
		if(material != null)
		{
			for( int nI = 0; nI < material.Length; nI++ )
			{
				material[nI] = new GoeMixedMaterial();
			}
		}
		daiseikouDataList = new GoeMixedDaiseikouDataList();
	}

	/**
	@brief Union情報が有効か
	*/
	public bool isActive()
	{
		if( union_id <= 0 )	{	return false;	}
		if( rid <= 0 )	{	return false;	}
		if( need_coin <= 0 )	{	return false;	}
		return true;
	}

	/**
	@brief エフェクト情報が有効か
	*/
	public bool isDaiseikouActive()
	{
		if( daiseikouDataList == null )	{	return false;	}
		if( !daiseikouDataList.isDaiseikouActive() )	{	return false;	}
		return true;
	}

	/**
	@brief エフェクト情報が有効か
	*/
	public bool isDaiseikouAllActive()
	{
		if( daiseikouDataList == null )	{	return false;	}
		if( !daiseikouDataList.isDaiseikouDataAllActive() )	{	return false;	}
		return true;
	}

	/**
	@brief Union情報、必要Zenny情報、素材最低１つが有効か
	*/
	public bool isAllActive()
	{
		if( !isActive() ){	return false;	}
		if( material == null )	{	return false;	}
		// Only the first slot must be active; later slots may be empty.
		GoeMixedMaterial goeMixedMaterial = material[(int)MaterialInfo._00];
		if( goeMixedMaterial == null || !goeMixedMaterial.isActive() )	{	return false;	}
		return true;
	}
	/**
	Zenny情報を設定する
	*/
	public void setCoinActive( long player_have_coin )
	{
		bool coinActive = false;
		if( isActive() )
		{
			long need_coin = this.need_coin;
			// Example: with need_coin 500, holding 300 sets need_coin_player_num to 200 and leaves
			// the flag false, while holding 500 or more resets it to 0. When isActive fails, the
			// flag is false and need_coin_player_num keeps its old value.
			if( player_have_coin >= need_coin )
			{
				coinActive = true;
				need_coin_player_num = 0;
			}
			else
			{
				need_coin_player_num = need_coin - player_have_coin;
				if( need_coin_player_num < 0 )
				{
					need_coin_player_num = 0;
				}
			}
		}
		need_coin_active = coinActive;
	}
	/**
	全ての素材を持っているか
	*/
	public bool isAllMaterialHaveActive()
	{
		if( material != null )
		{
			for( int nI = 0; nI < material.Length; nI++ )
			{
				GoeMixedMaterial gmm = material[nI];
				// Null or inactive slots are skipped, so a recipe with no active slot passes this
				// check.
				if( gmm == null ){	continue;	}
				if( !gmm.isActive() ){	continue;	}
				if( !gmm.isHaveMaterial() )	{	return false;	}
				if( !gmm.isHaveActive() )	{	return false;	}
			}
		}
		return true;
	}
	/**
	Union情報、必要Zenny情報、素材情報合成の条件が成立しているか
	*/
	public bool isGouseiActive()
	{
		if( !isAllActive() )	{	return false;	}
		if( !need_coin_active )	{	return false;	}
		if( !isAllMaterialHaveActive() )	{	return false;	}
		return true;
	}

	public bool updateSelectMixedRecipeItemData( int recipe_item_id )
	{
		// Without a scene, playerHaveNum is not filled and every material gets itemNumSubActive
		// true.
		return updateSelectMixedRecipeItemDataBase(null, recipe_item_id);
	}
	public bool updateSelectMixedRecipeItemData( GoeMixedScene goeMixedScene, int recipe_item_id )
	{
		return updateSelectMixedRecipeItemDataBase(goeMixedScene, recipe_item_id);
	}
	private bool updateSelectMixedRecipeItemDataBase( GoeMixedScene goeMixedScene, int recipe_item_id )
	{
		if( recipe_item_id <= 0 )
		{
			return false;
		}

		GoeTableData goeTableData;
		goeTableData = GoeDataTableManager.Instance.GetTableData(mstItemUnionsName);
		// Both early returns leave every field unchanged. Later steps overwrite fields, but a
		// column absent from the table keeps the previous recipe's value.
		if( !goeTableData.ContainsId(recipe_item_id) )
		{
			return false;
		}

		// ユニオンID,必要Zenny
		string strUnionID = "union_id";
		if( goeTableData.ContainsKey( strUnionID ) )
		{ union_id = goeTableData.GetIntFromId( recipe_item_id, strUnionID );	}
		string strNeedCoin = "need_coin";
		if( goeTableData.ContainsKey( strNeedCoin ) )
		{ need_coin = goeTableData.GetIntFromId( recipe_item_id, strNeedCoin );	}
		string strRid = "rid";
		if( goeTableData.ContainsKey( strRid ) )
		{ rid = goeTableData.GetIntFromId( recipe_item_id, strRid );	}

		int rid2_cnt = 1;
		string select_name = string.Empty;
		// A fresh list replaces the old one, so effect data from an earlier recipe is not carried
		// over.
		daiseikouDataList = new GoeMixedDaiseikouDataList();
		GoeMixedDaiseikouDataList gmdataList = daiseikouDataList;
		if( gmdataList != null )
		{
			string strDaiseikouTextID = "daiseikou_text_id";
			if( goeTableData.ContainsKey( strDaiseikouTextID ) )
			{ gmdataList.daiseikou_text_id = goeTableData.GetIntFromId( recipe_item_id, strDaiseikouTextID );	}

			string strOdds = "odds";
			if( goeTableData.ContainsKey( strOdds ) )
			{ gmdataList.odds = goeTableData.GetIntFromId( recipe_item_id, strOdds ); }

			if( gmdataList.data != null )
			{
				// ドロップリストを設定
				for( int nI = 0; nI < gmdataList.data.Length; nI++ )
				{
					GoeMixedDaiseikouData gdata = gmdataList.data[nI];
					if( gdata == null || gdata.rid2 == null || gdata.rid2.Length <= 0 ){	continue;	}
					for( int nJ = 0; nJ < gdata.rid2.Length; nJ++ )
					{
						// rid2_cnt runs across all entries and only advances when a column is
						// found. With two entries of two slots each, the slots read rid2_1 to
						// rid2_4 in order; if rid2_2 is absent, every later slot retries rid2_2.
						select_name = "rid2_" + rid2_cnt.ToString(); 
						if( goeTableData.ContainsKey( select_name ) )
						{
							gdata.rid2[nJ] = goeTableData.GetIntFromId( recipe_item_id, select_name );
							rid2_cnt ++;
						}
					}
				}
				int result_item = 0;
				string subParamTextName = "sub_param_text";			// 効果メッセージ文IDを決める
				string subParamTextName2 = "sub_param_text2";		// 2つ目の効果メッセージ文IDを決める
				string subParamIconName = "sub_param_icon2";
				for( int nI = 0; nI < gmdataList.data.Length; nI++ )
				{
					GoeMixedDaiseikouData gdata = gmdataList.data[nI];
					if( gdata == null || gdata.rid2 == null || gdata.rid2.Length <= 0 ){	continue;	}
					// Effect text ids and the icon come from the princess table row of the entry's
					// first result item; entries without such a row keep their earlier values.
					result_item = gdata.getFirstKoukaResultItem();
					if( result_item <= 0 ){	continue;	}
					GoeTableData princessDatas = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
					if( !princessDatas.ContainsId(result_item) ){	continue;	}
					if( princessDatas.ContainsKey( subParamTextName ) )
					{ gdata.princessSubParamTextID = princessDatas.GetIntFromId( result_item, subParamTextName );	}
					if( princessDatas.ContainsKey( subParamTextName2 ) )
					{ gdata.princessSubParamTextID2 = princessDatas.GetIntFromId( result_item, subParamTextName2 );	}
					if( princessDatas.ContainsKey( subParamIconName ) )
					{ gdata.princessSubParamIconName = princessDatas.GetStringFromId( result_item, subParamIconName );	}
				}
			}
		}

		// 所持金
		long prayerHaveCoin = GoeUserStatusManager.Instance.GetGold();
		// The tutorial bonus reads the MixedScene field, not the goeMixedScene argument, so it
		// also applies through the one-argument overload.
		if( MixedScene != null && MixedScene.getTutorialsFlag() )
		{
			prayerHaveCoin += MixedScene.TutorialPlusCoinNum;
		}
		setCoinActive(prayerHaveCoin);

		// 必要素材
		if( material == null )
		{
			// The coin state is already updated by this point, so a false result here still leaves
			// the union and coin fields set.
			return false;
		}
		int matirialNum = 0;
		string strMid = string.Empty; 
		string strMnum = string.Empty;
		int matirial_mid = 0;
		string cntStr = string.Empty;

		for( int nI = 0; nI < material.Length; nI++ )
		{
			GoeMixedMaterial goeMixedMaterial = material[nI];
			if( goeMixedMaterial == null ){	continue;	}
			matirialNum = (nI + 1);
			cntStr = matirialNum.ToString();
			if( string.IsNullOrEmpty(cntStr) ){	continue;	}
			strMid = "mid_" + cntStr;
			if( goeTableData.ContainsKey( strMid ) )
			{
				matirial_mid = goeTableData.GetIntFromId( recipe_item_id, strMid );
				goeMixedMaterial.mid = matirial_mid;
				if( goeMixedScene != null )
				{
					goeMixedMaterial.playerHaveNum = goeMixedScene.getPlayerHaveMaterialNum(matirial_mid);
				}
				// This defaults to true; only a scene whose category check rejects the item turns
				// it off.
				bool sub_active = true;
				if( goeMixedScene != null
				&&	!goeMixedScene.isMixedMinusItemNumCategoryItemTable(matirial_mid) )
				{
					sub_active = false;
				}
				goeMixedMaterial.itemNumSubActive = sub_active;
			}
			strMnum = "mnum_" + cntStr;
			if( goeTableData.ContainsKey( strMnum ) )
			{ goeMixedMaterial.mnum = goeTableData.GetIntFromId( recipe_item_id, strMnum );	}
		}
		return true;
	}

}
