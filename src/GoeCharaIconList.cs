/*
 * Holds an inspector-filled array of icon textures and hands them out by name through a lazily
 * found singleton. GetIconTexture builds a name from a job id, and the princess and question
 * getters use fixed names. All three resolve through FindTexture, which scans the array and falls
 * back to the entry at index 1 when nothing matches, so the question icon must sit at that index.
 */
using UnityEngine;

/// <summary>
/// チャレンジ：キャラクター名とアイコンを管理する
/// </summary>
public class GoeCharaIconList : MonoBehaviour
{


    private static GoeCharaIconList instance = null;
    public static GoeCharaIconList Instance
    {
        get
        {
            // Outside play mode no lookup or object creation happens, so editor code gets null.
            if (!Application.isPlaying)
                return null;

            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoeCharaIconList)) as GoeCharaIconList;
                if (instance == null)
                {
                    Debug.LogWarning("GoeCharaIconListがありません。。 ResidentManagerに \"CharacterIconList(Prefab)\"を追加してください。");
                    // The created component has no icons assigned, so its iconList stays null and
                    // its lookups return null.
                    GameObject go = new GameObject("CharacterIconList");
                    instance = go.AddComponent<GoeCharaIconList>();
                }

            }
            return instance;
        }
    }

    private const string ICON_PREFIX = "chr_icon_";
    private const string SUFFIX_HERO   = "h"; // 勇者
    private const string SUFFIX_PRINCESS   = "p"; // 姫
    private const string SUFFIX_QUESTION   = "q"; // ？
    private const string ICON_PRINCESS = "chr_icon_00p"; // 姫のアイコン
    private const string ICON_QUESTION = "chr_icon_00q"; // ？のアイコン
    private const int INDEX_PRINCESS = 0; // 姫のアイコンのindex
    private const int INDEX_QUESTION = 1; // ？のアイコンのindex

    [SerializeField]
    private Texture[] iconList = null;


    void Start()
    {
    }

	#region getter
    /// <summary>
    /// 指定idの勇者アイコンを返すよ
    /// </summary>
    ///
    /// <param name="jobID"> 職のID </param>
    /// <param name="isHERO"> 勇者アイコンならtrue(jobIDの名前に+"h"で。例:chr_icon_014h)。 </param>
    public Texture GetIconTexture(int jobID, bool isHERO = false)
    {
		// Name is prefix plus the decimal job id zero-padded to three digits, e.g. job 14 gives "chr_icon_014",
		// hero gives "chr_icon_014h".
		string texName = ICON_PREFIX + jobID.ToString("D3");

		if (isHERO)
		{
			texName += SUFFIX_HERO;
		}

        return FindTexture(texName);
    }

    /// <summary>
    /// 姫のアイコン
    /// </summary>
    public Texture GetPrincessIcon()
    {
        return FindTexture(ICON_PRINCESS);
    }

    /// <summary>
    /// ？のアイコン
    /// </summary>
    public Texture GetQuestionIcon()
    {
        return FindTexture(ICON_QUESTION);
    }


    /// <summary>
    /// 指定名のテクスチャを探します。
    /// </summary>
    private Texture FindTexture(string texName)
    {
        if (string.IsNullOrEmpty(texName))
        {
            // テクスチャ名がない ＝ ？
            return iconList[INDEX_QUESTION];
        }

        if (iconList == null)
        {
            return null;
        }

        Texture retVal = null;
        // Linear scan: null slots are skipped and the first texture whose name matches wins, so a
        // duplicate later in the array is never returned.
        foreach (Texture tex in iconList)
        {
            if (tex == null)
            {
                continue;
            }

            if (texName.CompareTo(tex.name) == 0) // 比較を行うよ
            {
                retVal = tex;
                break;
            }
        }

        // 見つからない＝？を返す
        if (retVal == null)
        {
            // Unknown names fall back to the slot at index 1, which requires the array to hold at
            // least two entries.
            retVal = iconList[INDEX_QUESTION];
        }


        return retVal;
    }
	#endregion
}
