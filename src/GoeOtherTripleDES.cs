/*
 * Encrypts and decrypts strings with TripleDES under a fixed 24-byte key taken from the UTF-8
 * bytes of a constant. Ciphertext travels as Base64. The IV is an alphanumeric string from
 * GenerateIV that the caller keeps and passes unchanged to both encode and decode.
 * TripleDES.Create gives the library's default mode and padding.
 */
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
    private static readonly RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();

    /// <summary>
    /// 英数字の IV を作る. TripleDES には 8 文字を使う.
    /// </summary>
    public static string GenerateIV(int length)
    {
        StringBuilder sb = new StringBuilder(length);
        byte[] b = new byte[1];
        while (sb.Length < length)
        {
            Rng.GetBytes(b);
            // 256 を割り切れない分は捨てて、どの文字も同じ確率にする
            if (b[0] < 256 / IV_CHARS.Length * IV_CHARS.Length)
            {
                sb.Append(IV_CHARS[b[0] % IV_CHARS.Length]);
            }
        }
        return sb.ToString();
    }

    public static string TripleDesEncode(string text, string iv)
    {
        using (TripleDES des = TripleDES.Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            // The IV string's UTF-8 bytes become the IV, so iv must be 8 ASCII characters to fill
            // the 8-byte TripleDES block. GenerateIV(8) gives that.
            using (ICryptoTransform transform = des.CreateEncryptor(Key, Encoding.UTF8.GetBytes(iv)))
            {
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }

    public static string TripleDesDecode(string text, string iv)
    {
        using (TripleDES des = TripleDES.Create())
        {
            byte[] data = Convert.FromBase64String(text);
            using (ICryptoTransform transform = des.CreateDecryptor(Key, Encoding.UTF8.GetBytes(iv)))
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
