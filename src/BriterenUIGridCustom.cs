/*
 * UIGrid subclass adding a child count, a cell index from the result manager's treasure count, and
 * item attachment.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenUIGridCustom")]
public class BriterenUIGridCustom : UIGrid
{
    public int ShowColLine = 2;
    public int getCount()
    {
        return base.transform.childCount;
    }
    /// <summary>
    /// Returns the zero-based column and row of the last treasure, with the row capped at
    /// ShowColLine - 1; maxPerLine 4 and count 5 give (0, 1), count 4 gives (3, 0).
    /// </summary>
    public Vector2 getEmptyIndex()
    {
        NorvaLixResultManager oe = NorvaLixResultManager.Instance;
        int count = oe.treasureArray.Count;
        int x = count % maxPerLine;
        x = x == 0 ? maxPerLine - 1 : x - 1;
        int y = (count - 1) / maxPerLine;
        y = (y > ShowColLine - 1) ? ShowColLine - 1 : y;
        return new Vector2(x, y);
    }

    public void setItem(GameObject obj, Vector3 scl)
    {
        obj.transform.parent = this.transform;
        obj.transform.localScale = scl;
        this.Reposition();
    }
}
