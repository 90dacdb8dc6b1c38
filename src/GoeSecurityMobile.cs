/*
 * Mobile version that sends checksum checks, key making and string encoding through
 * SecurityPluginBridge. keyChk takes the response text after GoeSecurityManager.RemoveCsum, hashes
 * it with GetMD5String and passes the digest and the csum value to the plugin. _calcKeriKey hashes
 * text and returns the plugin's output as a key. RatioEncript uses the client key and RatioDecript
 * uses the server key, both read from GalreBexVariable.Instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;


/*
* GoeSecurityMobileクラス
* Mobile端末用処理
*/
public class GoeSecurityMobile : GoeSecurityBase
{
    public const string SEC_KEY = "KEY";

    public override void Init()
    {
        SecurityPluginBridge.Init();
    }

    public override bool keyChk(string jsonval, Hashtable ht)
    {
        jsonval = GoeSecurityManager.Instance.RemoveCsum(jsonval);
        // A result of "Error" from RemoveCsum ends the check as failed.
        if (jsonval == "Error")
        {
            return false;
        }
        
        // Without csum, a response passes only when it carries errcode or vchk, so error replies
        // are accepted with no checksum comparison and anything else is rejected.
        if ( !ht.ContainsKey("csum") )
        {
            //ハッシュにcsumが含まれていない=エラー含む
            if (ht.ContainsKey("errcode") || ht.ContainsKey("vchk") ) //エラー系
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            string strMd5 = GetMD5String(jsonval);

            System.Text.Encoding en = System.Text.Encoding.GetEncoding("utf-8");
            byte[] data = en.GetBytes( strMd5 );
            byte[] csumData = en.GetBytes( (string)(ht["csum"]) );
            uint retVal = SecurityPluginBridge.IsLightHitArea( data, csumData, csumData.Length );
            // Only a plugin return of 1 counts as a pass; any other value fails the check.
            return (retVal == 1) ? true : false;
        }
    }
    public override string _calcKeriKey(string jsonval)
    {
        string strMd5 = GetMD5String(jsonval);

        System.Text.Encoding en = System.Text.Encoding.GetEncoding("utf-8");
        byte[] data = en.GetBytes( strMd5 );
        IntPtr ptrData = IntPtr.Zero;
        int len = 0;
        SecurityPluginBridge.GetBrdfCoefficient( data, ref ptrData, ref len );
        byte[] btImageArray = new byte[len];
        System.Runtime.InteropServices.Marshal.Copy(ptrData, btImageArray, 0, len);
        SecurityPluginBridge.FreeData(ref ptrData);

        // Trim strips surrounding whitespace from the plugin output before it is returned as the
        // key.
        string ckey = System.Text.Encoding.UTF8.GetString( btImageArray ).Trim();
        return ckey;
    }
    
    public override string RatioEncript(string str)
    {
        // SEC_KEY wraps the text on both sides, so "abc" becomes "KEYabcKEY" before encoding.
        str = SEC_KEY + str + SEC_KEY;
        
        byte[] data = System.Text.Encoding.UTF8.GetBytes( str );
        byte[] key  = System.Text.Encoding.UTF8.GetBytes( GalreBexVariable.Instance.GetClientcKey() );
        SecurityPluginBridge.CheckMeshNum( data, data.Length, key, key.Length );
        // The plugin call gets data itself, and the bytes as they stand after that call are what
        // is Base64-encoded.
        string retstr = Convert.ToBase64String( data );
        return retstr;
    }
    public override string RatioDecript(string str)
    {
        byte[] data = Convert.FromBase64String( str );
        byte[] key = System.Text.Encoding.UTF8.GetBytes( GalreBexVariable.Instance.GetServercKey() );
        SecurityPluginBridge.CombineMesh( data, data.Length, key, key.Length );
        string retstr = System.Text.Encoding.UTF8.GetString( data );
        return retstr;
    }
}
