/*
 * Defines the platform hook methods for key checking, key calculation and string encoding. The
 * base versions only log "Security Error" and return false or an empty string, so a platform class
 * must override each hook it uses. GetMD5String is the shared helper that turns text into a
 * lowercase hexadecimal MD5 digest.
 */
using UnityEngine;
using System.Collections;
using System.Text; //ToStringで必要です。
using System.Security.Cryptography;

/*
* GoeSecurityBaseクラス
* プラットフォーム別処理で使用するベースクラス
*/
public class GoeSecurityBase : MonoBehaviour
{
    public virtual void Init()
    {

    }
    public virtual bool keyChk(string jsonval, Hashtable ht)
    {
        Debug.LogError("Security Error");
        return false;
    }
    public virtual string _calcKeriKey(string jsonval)
    {
        Debug.LogError("Security Error");
        return string.Empty;
    }
    public virtual string RatioEncript(string str)
    {
        Debug.LogError("Security Error");
        return string.Empty;
    }
    public virtual string RatioDecript(string str)
    {
        Debug.LogError("Security Error");
        return string.Empty;
    }
    protected string GetMD5String( string jsonval )
    {
        System.Text.Encoding   en      = System.Text.Encoding.GetEncoding("utf-8");
        byte[]                 data    = en.GetBytes( jsonval );
        MD5CryptoServiceProvider md5   = new MD5CryptoServiceProvider();
        byte[]                 source  = md5.ComputeHash(data);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < source.Length; i++)
        {
            // x2 gives two lowercase hex digits per byte, so the 16-byte digest becomes a
            // 32-character string; for example, byte 0x0A becomes "0a".
            sb.Append(source[i].ToString("x2"));
        }
        string strMd5 = sb.ToString();
        md5.Clear();
        return strMd5;
    }
}
