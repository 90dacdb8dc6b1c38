// Stand-in for the game server's side of the security scheme: the same keyed checksum and cipher as the native
// plugin stand-in (stubs/SecurityPlugin/kp.c), and the takeover codes' TripleDES (as GoeOtherTripleDES in src).
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServerStandIn
{
    public static class Security
    {
        const string Secret = "kp-stand-in-secret";
        const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        // The key GoeOtherTripleDES uses (24 bytes).
        static readonly byte[] DesKey = Encoding.UTF8.GetBytes("GoeOtherTripleDES-key-24");

        public static string Md5Text(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>The keyed checksum of the MD5 text of a message, as the plugin's GetBrdfCoefficient.</summary>
        public static string Csum(string text)
        {
            byte[] md5 = Encoding.UTF8.GetBytes(Md5Text(text));
            byte[] secret = Encoding.UTF8.GetBytes(Secret);
            ulong h1 = 0xCBF29CE484222325UL, h2 = 0x84222325CBF29CE4UL;
            foreach (byte[] part in new[] { secret, md5, secret })
                foreach (byte b in part)
                {
                    h1 = (h1 ^ b) * 0x100000001B3UL;
                    h2 = (h2 ^ (byte)(b + 0x5A)) * 0x100000001B3UL;
                }
            return h1.ToString("X16") + h2.ToString("X16");
        }

        public static string RandomText(int length)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(Chars[RandomNumberGenerator.GetInt32(Chars.Length)]);
            return sb.ToString();
        }

        static byte Stream(byte[] key, int i)
        {
            uint x = (uint)(key.Length > 0 ? key[i % key.Length] : 0) * 167u + (uint)i * 31u + 0x5Bu;
            x ^= x >> 5;
            return (byte)(x * 73u);
        }

        /// <summary>Encrypts as the plugin's CheckMeshNum and returns Base64 (the client's RatioDecript reads it).</summary>
        public static string Encrypt(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text), k = Encoding.UTF8.GetBytes(key);
            byte prev = 0xA5;
            for (int i = 0; i < data.Length; i++) { data[i] = (byte)((byte)(data[i] + Stream(k, i)) ^ prev); prev = data[i]; }
            return Convert.ToBase64String(data);
        }

        /// <summary>Decrypts a value of the client's RatioEncript (Base64, wrapped in "KEY"), as the plugin's CombineMesh.</summary>
        public static string Decrypt(string base64, string key)
        {
            byte[] data = Convert.FromBase64String(base64), k = Encoding.UTF8.GetBytes(key);
            byte prev = 0xA5;
            for (int i = 0; i < data.Length; i++) { byte c = data[i]; data[i] = (byte)((c ^ prev) - Stream(k, i)); prev = c; }
            string s = Encoding.UTF8.GetString(data);
            return s.Length >= 6 && s.StartsWith("KEY") && s.EndsWith("KEY") ? s.Substring(3, s.Length - 6) : s;
        }

        public static string DesEncode(string text, string iv)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = DesKey;
                return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(iv)));
            }
        }

        public static string DesDecode(string base64, string iv)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = DesKey;
                return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(base64), Encoding.UTF8.GetBytes(iv)));
            }
        }
    }
}
