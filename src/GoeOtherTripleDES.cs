using System;
using System.Security.Cryptography;
using System.Text;

/*
* GoeOtherTripleDESクラス
* 引き継ぎコードの暗号化 (TripleDES CBC, Base64). IV は平文で一緒に送る.
*/
public static class GoeOtherTripleDES
{
    /// 共通鍵 (24 byte, サーバーと同じ)
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("GoeOtherTripleDES-key-24");
    private const string IV_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// 英数字の IV を作る. TripleDES には 8 文字を使う.
    /// </summary>
    public static string GenerateIV(int length)
    {
        StringBuilder sb = new StringBuilder(length);
        for (int i = 0; i < length; i++)
        {
            sb.Append(IV_CHARS[RandomNumberGenerator.GetInt32(IV_CHARS.Length)]);
        }
        return sb.ToString();
    }

    public static string TripleDesEncode(string text, string iv)
    {
        using (TripleDES des = TripleDES.Create())
        {
            des.Key = Key;
            return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(iv)));
        }
    }

    public static string TripleDesDecode(string text, string iv)
    {
        using (TripleDES des = TripleDES.Create())
        {
            des.Key = Key;
            return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(text), Encoding.UTF8.GetBytes(iv)));
        }
    }
}
