/*
 * Keeps an id list and parallel int and float tables. Membership checks and indexed reads return
 * false or 0 instead of throwing when a table is null or an index falls outside it.
 */
using UnityEngine;

public class BriterenMagicaPlayerBodyData : MonoBehaviour
{
    public int[] idList;

    public float[] fdatas;
    public int[] idatas;

    /// <summary>
    /// Linear scan that stops at the first match, so duplicate ids are harmless.
    /// </summary>
    public bool SearchIdList(int id)
    {
        if (idList == null || idList.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < idList.Length; i++)
        {
            if (idList[i] == id)
            {
                return true;
            }
        }

        return false;
    }

    public int GetIntData(int index)
    {
        if (idatas == null)
        {
            return 0;
        }

        if (index >= 0 && index < idatas.Length)
        {
            return idatas[index];
        }

        return 0;
    }

    public float GetFloatData(int index)
    {
        if (fdatas == null)
        {
            return 0;
        }

        if (index >= 0 && index < fdatas.Length)
        {
            return fdatas[index];
        }

        return 0;
    }
}
