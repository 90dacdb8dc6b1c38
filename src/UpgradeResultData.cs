/*
 * Holds the result of an upgrade request, copied out of a Hashtable of response values by
 * SaveUpgradeResultData. Each expected key that is absent, and an empty item_data list, clears
 * isValid, which IsValid reports; before any call it is false.
 */
using System.Collections;

public class UpgradeResultData
{
	public long 	after_gold = 0;
	public int		refining_item_level = 0;
	public int		refining_item_gage = 0;
	public int		refining_item_exp = 0;
	public int		refining_item_master_flag = 0;
	public int		itemID = 0;
	public ArrayList itemSozai_data = null;
	public bool		GreatSuccessFlag = false;
	private bool isValid = false;

	public UpgradeResultData()
	{
	}

	public void SaveUpgradeResultData(ref Hashtable _ht)
	{
		// Starts true on each call, and any missing key below turns it off for the rest of that
		// call.
		isValid = true;

		if(_ht.ContainsKey("after_gold"))
		{
			//NOTICE:API側が統一できない場合に備え
			if(_ht["after_gold"].GetType() == typeof(int))
			{
				// A boxed int cannot be unboxed straight to long, so the int case is read as int
				// first and then widened.
				int tmp = (int)_ht["after_gold"];
				after_gold = tmp;
			} else {
				after_gold = (long)_ht["after_gold"];
			}
		}

		//サーババグでbefore_goldがキーが__attachment下以下にあるバグを自前でcoinにしておく
		if(_ht.ContainsKey("coin"))
		{
			//NOTICE:API側が統一できない場合に備え
			if(_ht["coin"].GetType() == typeof(int))
			{
				// When coin is present it overwrites any after_gold value read above; unlike
				// after_gold, its absence marks the result invalid.
				int tmp = (int)_ht["coin"];
				after_gold = tmp;
			} else {
				after_gold = (long)_ht["coin"];
			}
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("refining_item_level"))
		{
			// These values are unboxed as int, so a value stored as any other type throws
			// InvalidCastException.
			refining_item_level = (int)_ht["refining_item_level"];
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("refining_item_gage"))
		{
			refining_item_gage = (int)_ht["refining_item_gage"];
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("refining_item_exp"))
		{
			refining_item_exp = (int)_ht["refining_item_exp"];
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("refining_item_master_flag"))
		{
			refining_item_master_flag = (int)_ht["refining_item_master_flag"];
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("gsf"))// Great Success Flag
		{
			// Only a value of exactly 1 counts as a great success.
			GreatSuccessFlag = ((int)_ht["gsf"] == 1) ? true : false;
		}else{
			isValid = false;// データが未送信のケース
		}

		if(_ht.ContainsKey("item_data"))
		{
			ArrayList list = (ArrayList)_ht["item_data"];
			if(list.Count > 0)
			{
				// Keeps a reference to the response's own list rather than a copy; an empty list
				// leaves itemSozai_data unchanged.
				itemSozai_data = list;
			}else{
				isValid = false;// データが未送信のケース
			}
		}else{
			isValid = false;// データが未送信のケース
		}

		// IsValid stays true only when every expected key was present; the earlier
		// false assignments mark the missing ones.
		// 通常完了
	}
	
	public bool IsValid()
	{
		return isValid;
	}
}
