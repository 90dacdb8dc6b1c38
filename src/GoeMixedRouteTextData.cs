/*
 * Holds up to three route text IDs for one item, read from the "mixed_itemdatas" table, with -1
 * marking an unset slot. The lookup methods build a fresh instance on each call and fill slots
 * from columns named "route_info_text_id" followed by the slot index. The accessors check the
 * index and the value before returning an ID.
 */
using System;

[System.Serializable]
public class GoeMixedRouteTextData
{
    public int itemid;
    public int[] textid;

    public string mixedItemdatasName   = "mixed_itemdatas";
    public string routeInfoTextIDName   = "route_info_text_id";

    public enum Info
    {
        /// <summary>
        /// Sets the textid array length, so valid slots are 0 to 2.
        /// </summary>
        ROUTE_TEXT_ID_MAX = 3,          // 読み込むテキストIDの符号つきサイズ

        ROUTE_TEXT_ID_00 = 0,           // テキストID　ソース
        ROUTE_TEXT_ID_01,               // テキストID　ターゲットA
        ROUTE_TEXT_ID_02,               // テキストID　ターゲットB
    };
    
    /// <summary>
    /// Sentinel for a missing ID; any value at or below it counts as absent.
    /// </summary>
    public	static int RouteTextIDErrorID = -1;
    // ルート情報の有効判定
    private	bool	isTextIDDataActive(int index)
    {
        if ( textid == null) {
            return false;
        }
        
        if( index < 0 || index >= textid.Length) {
            return false;
        }
        
        return true;
    }
    
    public	bool	IsTextIDActive(int index)
    {
        if ( !isTextIDDataActive(index)) {
            return false;
        }
        
        int		textIDTmp		= textid[index];
        // For example, a slot holding -1 is inactive and one holding 0 is active.
        if ( textIDTmp <= RouteTextIDErrorID) {
            return false;
        }
        
        return true;
    }
    
    // ルート情報の取得
    public	int GetTextID(int index)
    {
        if ( !IsTextIDActive(index)) {
            return RouteTextIDErrorID;
        }
        
        return textid[index];
    }
    public	int GetTextIDForce(int index)
    {
        // No checks are made: an index of 3 throws IndexOutOfRangeException, and an unset slot
        // returns -1.
        return textid[index];
    }
    
    public GoeMixedRouteTextData()
    {
        itemid				= -1;
        textid = new int[(int)Info.ROUTE_TEXT_ID_MAX];

        // Every slot starts at -1, so slots the table does not supply read as inactive.
        if ( textid != null ) {
            for ( int i = 0; i < textid.Length; i++  ) {
                textid[i] = RouteTextIDErrorID;
            }
        }
    }

	// アイテムルートテキスト情報を取得する
    public GoeMixedRouteTextData getMixedItemRouteTextAll(int itemid)
    {
		// Index -1 reads all three slots.
		return getMixedItemRouteTextID(itemid, -1);
    }

	public	int		getMixedItemRouteTextIDIndex(int itemid, int index)
	{
		GoeMixedRouteTextData	retData		= getMixedItemRouteTextID(itemid, index);
		if ( retData == null) {
			return RouteTextIDErrorID;
		}

		// Returns -1 when the item or the slot's column is absent.
		return retData.GetTextID(index);
	}

	public	GoeMixedRouteTextData	getMixedItemRouteTextID(int itemid, int index)
    {
        GoeMixedRouteTextData retData = new GoeMixedRouteTextData();
        if ( retData == null) {
            return null;
        }

		// A negative itemid returns an empty result whose itemid stays -1.
		if ( itemid < 0) {
			return retData;
		}

        GoeTableData	goeTableData = GoeDataTableManager.Instance.GetTableData( mixedItemdatasName );
        if ( goeTableData.ContainsId( itemid ) ) {
            retData.itemid = itemid;	// アイテムIDをセットしておく

			int			index_begin		= 0;
			int			index_end		= (int)(GoeMixedRouteTextData.Info.ROUTE_TEXT_ID_MAX);
			// A non-negative index narrows the loop to one slot; index 2 reads only the column
			// "route_info_text_id2".
			if ( 0 <= index ) {
				index_begin				= index;
				index_end				= index + 1;
			}

		// key名は現在のところ、インデックス値 + 数値にしている
            for (int i = index_begin; i < index_end; i++ ) {
                string  key = routeInfoTextIDName + i.ToString();
                
                // A column missing from the table leaves that slot at -1.
                if(!goeTableData.ContainsKey(key) ) {
                    continue;
                }
                
                int     keyInt = goeTableData.GetIntFromId(itemid, key);
                // Table values of -1 or below are skipped, so the slot keeps its default.
                if( keyInt <= RouteTextIDErrorID  ) {
                    continue;
                }
                
                retData.textid[i] = keyInt;
            }
        }

        return retData;
    }


}
