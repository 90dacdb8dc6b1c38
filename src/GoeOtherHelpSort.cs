/*
 * Help-entry record plus an IComparer that orders entries by ascending sortID, placing nulls
 * first. Entries with equal sortID compare as 0, so their order is left to the sort; for example,
 * sortID 3 against 5 returns -1.
 */
using UnityEngine;
using System.Collections;

//
//	ヘルプ ソート設定用クラス
//

public class GoeHelpSortClass {
	public int ID;									// ID
	public int sortID;								// ソートID
	public string title;						

}

public class GoeHelpSort : IComparer {

	public int Compare(object x, object y){

		// 参照型はnullか判定してやる必要がある
		if (x == null && y == null) {
			return 0;
		}
		if (x == null) {
			return -1;
		}
		if (y == null) {
			return 1;
		}

		// 自身が定義しているクラスにキャスト
		GoeHelpSortClass ms1 = (GoeHelpSortClass)x;
		GoeHelpSortClass ms2 = (GoeHelpSortClass)y;
		
		if(ms1.sortID < ms2.sortID) {
			return -1;
		}
		else if(ms1.sortID > ms2.sortID) {
			return 1;
		}
		return 0;
	}
}
