// Stand-in for NGUI 2.x layout (UIGrid, UITable): Reposition lays the active children out in rows, left to
// right and top to bottom, in child order.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays the children out in cells of cellWidth by cellHeight, maxPerLine to a row (0: one row).</summary>
public class UIGrid : MonoBehaviour
{
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    void Start() { Reposition(); }

    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                y++;
            }
        }
    }
}

/// <summary>
/// Lays the children out in rows of `columns` (0: one row). Each column is as wide as its widest child and
/// each row as tall as its tallest one, a child's size being that of the widgets under it, plus padding.
/// </summary>
public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;

    void Start() { Reposition(); }

    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).gameObject.activeSelf) children.Add(transform.GetChild(i));

        int n = children.Count;
        int cols = columns > 0 ? Mathf.Min(columns, n) : n;
        Bounds[] bounds = new Bounds[n];
        float[] widths = new float[Mathf.Max(cols, 1)];
        float[] heights = new float[cols > 0 ? (n + cols - 1) / cols : 0];
        for (int i = 0; i < n; i++)
        {
            bounds[i] = WidgetBounds(children[i]);
            widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x + padding.x * 2f);
            heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y + padding.y * 2f);
        }

        float x = 0f, y = 0f;
        for (int i = 0; i < n; i++)
        {
            int col = i % cols;
            if (col == 0 && i > 0)
            {
                x = 0f;
                y += heights[i / cols - 1];
            }
            Transform t = children[i];
            t.localPosition = new Vector3(x + padding.x - bounds[i].min.x, -y - padding.y - bounds[i].max.y, t.localPosition.z);
            x += widths[col];
        }
    }

    /// <summary>The area the widgets under t cover, in t's space; a widget covers its relative size, scaled.</summary>
    static Bounds WidgetBounds(Transform t)
    {
        UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize;
            float left = w.pivot == UIWidget.Pivot.Left ? 0f : w.pivot == UIWidget.Pivot.Right ? -size.x : -size.x * 0.5f;
            for (int c = 0; c < 4; c++)
            {
                Vector3 corner = new Vector3(left + (c % 2) * size.x, (c / 2 - 0.5f) * size.y, 0f);
                Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f);
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f);
            }
        }
        Bounds b = new Bounds();
        b.SetMinMax(new Vector3(min.x, min.y, 0f), new Vector3(max.x, max.y, 0f));
        return b;
    }
}
