// Stand-in for NGUI 2.x atlases and bitmap fonts (UIAtlas, UIFont, BMFont, BMGlyph, BMSymbol), and the small
// helpers the game uses with them (ByteReader, BetterList<T>, NGUITools.GetHierarchy).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>A list that exposes its count as size.</summary>
public class BetterList<T>
{
    readonly List<T> mList = new List<T>();

    public int size { get { return mList.Count; } }
    public T this[int i] { get { return mList[i]; } set { mList[i] = value; } }
    public void Add(T item) { mList.Add(item); }
}

/// <summary>A texture holding many named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name;
        /// <summary>The sprite's area on the texture, in pixels.</summary>
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
    }

    public List<Sprite> spriteList = new List<Sprite>();

    public Material spriteMaterial;

    /// <summary>The texture of spriteMaterial.</summary>
    public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (Sprite s in spriteList)
            if (s.name == name) return s;
        return null;
    }

    public BetterList<string> GetListOfSprites()
    {
        BetterList<string> list = new BetterList<string>();
        foreach (Sprite s in spriteList) list.Add(s.name);
        return list;
    }
}

/// <summary>A bitmap font: measures text from its glyphs.</summary>
public class UIFont : MonoBehaviour
{
    public enum SymbolStyle { None, Uncolored }

    public BMFont bmFont = new BMFont();

    /// <summary>Nothing caches the font's glyphs, so nothing needs rebuilding.</summary>
    public void MarkAsDirty() { }

    /// <summary>
    /// Width of the widest line and height of all lines, relative to the font size. With encoding, colour codes
    /// such as [ff0000] and [-] are not printed; unless symbolStyle is None, symbol sequences print as their symbol.
    /// </summary>
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        float size = bmFont.charSize;
        if (string.IsNullOrEmpty(text) || size <= 0f) return Vector2.zero;

        float x = 0f, maxX = 0f;
        int lines = 1, prev = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\n')
            {
                maxX = Mathf.Max(maxX, x);
                x = 0f;
                lines++;
                prev = 0;
                continue;
            }
            int code = encoding ? ColorCodeLength(text, i) : 0;
            if (code > 0)
            {
                i += code - 1;
                continue;
            }
            BMSymbol sym = symbolStyle != SymbolStyle.None ? bmFont.MatchSymbol(text, i) : null;
            if (sym != null)
            {
                x += sym.width;
                i += sym.sequence.Length - 1;
                prev = 0;
                continue;
            }
            BMGlyph glyph = bmFont.GetGlyph(c, false);
            if (glyph == null) continue;
            x += glyph.advance + (prev != 0 ? glyph.GetKerning(prev) : 0);
            prev = c;
        }
        maxX = Mathf.Max(maxX, x);
        return new Vector2(maxX / size, lines);
    }

    static int ColorCodeLength(string text, int i)
    {
        if (text[i] != '[') return 0;
        if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') return 3;
        if (i + 7 >= text.Length || text[i + 7] != ']') return 0;
        for (int k = i + 1; k < i + 7; k++)
            if (!System.Uri.IsHexDigit(text[k])) return 0;
        return 8;
    }
}

/// <summary>The glyphs and symbols of a bitmap font, as read from its text description.</summary>
public class BMFont
{
    readonly Dictionary<int, BMGlyph> mGlyphs = new Dictionary<int, BMGlyph>();
    readonly List<BMSymbol> mSymbols = new List<BMSymbol>();

    public string spriteName;
    /// <summary>Line height in pixels.</summary>
    public int charSize;
    public int baseOffset;
    public int texWidth;
    public int texHeight;

    public void Clear()
    {
        mGlyphs.Clear();
        mSymbols.Clear();
    }

    public BMGlyph GetGlyph(int index, bool createIfMissing)
    {
        BMGlyph glyph;
        if (!mGlyphs.TryGetValue(index, out glyph) && createIfMissing)
        {
            glyph = new BMGlyph();
            mGlyphs[index] = glyph;
        }
        return glyph;
    }

    public BMSymbol GetSymbol(string sequence, bool createIfMissing)
    {
        foreach (BMSymbol s in mSymbols)
            if (s.sequence == sequence) return s;
        if (!createIfMissing) return null;
        BMSymbol sym = new BMSymbol { sequence = sequence };
        mSymbols.Add(sym);
        return sym;
    }

    /// <summary>The longest symbol whose sequence starts at the given place in the text.</summary>
    internal BMSymbol MatchSymbol(string text, int offset)
    {
        BMSymbol best = null;
        foreach (BMSymbol s in mSymbols)
            if (!string.IsNullOrEmpty(s.sequence) && string.CompareOrdinal(text, offset, s.sequence, 0, s.sequence.Length) == 0
                && (best == null || s.sequence.Length > best.sequence.Length))
                best = s;
        return best;
    }
}

/// <summary>One character of a bitmap font: its place on the texture, offsets, advance and kerning.</summary>
public class BMGlyph
{
    readonly Dictionary<int, int> mKerning = new Dictionary<int, int>();

    public int x, y, width, height;
    public int offsetX, offsetY;
    public int advance;
    public int channel;

    /// <summary>Sets the spacing added when this glyph follows the previous character.</summary>
    public void SetKerning(int previousChar, int amount) { mKerning[previousChar] = amount; }

    public int GetKerning(int previousChar)
    {
        int amount;
        return mKerning.TryGetValue(previousChar, out amount) ? amount : 0;
    }
}

/// <summary>A character sequence printed as one picture.</summary>
public class BMSymbol
{
    public string sequence;
    public int x, y, width, height;
}

/// <summary>Reads lines of UTF-8 text from bytes.</summary>
public class ByteReader
{
    readonly byte[] mBuffer;
    int mOffset;

    public ByteReader(byte[] bytes)
    {
        mBuffer = bytes ?? new byte[0];
        if (mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF) mOffset = 3;
    }

    public bool canRead { get { return mOffset < mBuffer.Length; } }

    /// <summary>The next line without its line break, or null at the end.</summary>
    public string ReadLine()
    {
        if (!canRead) return null;
        int start = mOffset;
        while (mOffset < mBuffer.Length && mBuffer[mOffset] != '\n') mOffset++;
        int end = mOffset;
        if (mOffset < mBuffer.Length) mOffset++;
        if (end > start && mBuffer[end - 1] == '\r') end--;
        return Encoding.UTF8.GetString(mBuffer, start, end - start);
    }
}

public static class NGUITools
{
    /// <summary>The object's path from its root, such as "UI Root/Panel/Label".</summary>
    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }
}
