/*
 * UITable subclass with the same helpers as BriterenUIGridCustom, using columns as the line width.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Table"), ExecuteInEditMode]
public class BriterenUITableCustom : UITable
{
    public int ShowColLine = 2;
    public int getCount()
    {
        return base.transform.childCount;
    }
    /// <summary>
    /// Example: columns 3 and count 7 give column 0 and row 2, which is capped to 1 when
    /// ShowColLine is 2.
    /// </summary>
    public Vector2 getEmptyIndex()
    {
        NorvaLixResultManager oe = NorvaLixResultManager.Instance;
        int count = oe.treasureArray.Count;
        int x = count % columns;
        x = x == 0 ? columns - 1 : x - 1;
        int y = (count - 1) / columns;
        y = (y > ShowColLine - 1) ? ShowColLine - 1 : y;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Attaches obj and resets its local scale to one before the table is re-laid out.
    /// </summary>
    public void setItem(GameObject obj)
    {
        obj.transform.parent = this.transform;
        obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        this.Reposition();
    }
}
