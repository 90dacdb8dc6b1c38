/*
 * Routes the key check, key calculation and ratio encrypt/decrypt calls to a platform-specific
 * GoeSecurityBase component, which is created on first use. The manager strips the checksum pair
 * from response JSON itself.
 */
using UnityEngine;
using System.Collections;

/*
* GoeSecurityManagerクラス
* プラットフォーム別のセキュリティ処理 (GoeSecurityMobile / GoeSecurityPC) の窓口
*/
public class GoeSecurityManager : MonoBehaviour
{
    private static GoeSecurityManager instance;
    private GoeSecurityBase security;

    public static GoeSecurityManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoeSecurityManager)) as GoeSecurityManager;
            }
            // With none in the scene, a new GameObject is made to carry the manager.
            if (instance == null)
            {
                GameObject obj = new GameObject("GoeSecurityManager");
                instance = obj.AddComponent<GoeSecurityManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 端末 (Android / iOS) ではモバイル用、それ以外では PC 用の処理を使う.
    /// </summary>
    private GoeSecurityBase Security
    {
        get
        {
            if (security == null)
            {
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    security = gameObject.AddComponent<GoeSecurityMobile>();
                }
                else
                {
                    security = gameObject.AddComponent<GoeSecurityPC>();
                }
                // Init runs once, when the component is first created.
                security.Init();
            }
            return security;
        }
    }

    public bool keyChk(string jsonval, Hashtable ht)
    {
        return Security.keyChk(jsonval, ht);
    }

    public string _calcKeriKey(string jsonval)
    {
        return Security._calcKeriKey(jsonval);
    }

    public string RatioEncript(string str)
    {
        return Security.RatioEncript(str);
    }

    public string RatioDecript(string str)
    {
        return Security.RatioDecript(str);
    }

    /// <summary>
    /// 応答の JSON 文字列から "csum" の組を取り除き、署名された文字列に戻す.
    /// csum がなければそのまま、壊れていれば "Error" を返す.
    /// </summary>
    public string RemoveCsum(string jsonval)
    {
        if (string.IsNullOrEmpty(jsonval))
        {
            return "Error";
        }
        // start is the index of the key's opening quote. The + 8 below skips the 8 characters of
        // "csum":" so that the search finds the closing quote of the value.
        int start = jsonval.IndexOf("\"csum\":\"");
        if (start < 0)
        {
            return jsonval;
        }
        int end = jsonval.IndexOf('"', start + 8);
        if (end < 0)
        {
            return "Error";
        }
        end++;
        // One adjoining comma is removed too, with a following comma tried first. For example,
        // {"a":1,"csum":"x"} loses ,"csum":"x" and becomes {"a":1}, while {"csum":"x","a":1} loses
        // "csum":"x", and also becomes {"a":1}.
        if (end < jsonval.Length && jsonval[end] == ',')
        {
            end++;
        }
        else if (start > 0 && jsonval[start - 1] == ',')
        {
            start--;
        }
        return jsonval.Remove(start, end - start);
    }
}
