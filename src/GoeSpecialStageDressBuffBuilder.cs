/*
 * Builds a GoeSpecialStageDressBuff from one table row. It reads "type", and for the three named
 * types reads val, d_id and txt_id and constructs the buff. Any other type value, including 0
 * (None), gives null.
 */
using UnityEngine;

/// <summary>
/// SpecialStageDressBuffBuilder
/// </summary>
public sealed class GoeSpecialStageDressBuffBuilder
{
	// コンストラクタ
	public GoeSpecialStageDressBuffBuilder()
	{
	}
	
	// 生成
	public static GoeSpecialStageDressBuff Create(GoeTableData tdata, int tindex)
	{
		GoeSpecialStageDressBuff value = null;

        int type = tdata.GetIntFromIndex(tindex, "type");
        switch (type)
        {
        case (int)GoeSpecialStageDressBuff.Types.InstantDeathDefense:
        case (int)GoeSpecialStageDressBuff.Types.InvalidReflectDamage:
        case (int)GoeSpecialStageDressBuff.Types.AllowExtraWave:
            int val = tdata.GetIntFromIndex(tindex, "val");
            int dID = tdata.GetIntFromIndex(tindex, "d_id");
            int txtID = tdata.GetIntFromIndex(tindex, "txt_id");
            value = new GoeSpecialStageDressBuff((GoeSpecialStageDressBuff.Types)type, val, dID, txtID);
            break;
        default:
            // Unknown types return null, so callers must handle a missing buff.
            return null;
        }
		return value;		
	}
}
