/*
 * Holds the connection state that coroutines share: session key, error details, callback and
 * request lists, and a client and server key pair. It also exposes a scene-wide GalreBexManager
 * through Instance, which is found the first time it is asked for. On Awake the native plugin is
 * initialised and a client key is made by GeneratePassword. GeneratePassword gets bytes from the
 * plugin, copies them into managed memory, frees the native buffer and stores the UTF-8 text as
 * c_cKey. Other classes read these keys through the getters when they encode or decode strings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*
* GalreBexVariableクラス
* コルーチンの受け渡しに使用する変数郡
*/
public class GalreBexVariable : MonoBehaviour
{
    /// <summary>
    /// Cached result of the scene search in Instance; it stays null until a lookup finds a
    /// GalreBexManager.
    /// </summary>
    protected static GalreBexManager instance;
    public static  bool BuildMode = false;
	protected string                SessionKey     = string.Empty;
    protected string                LastErrorMsg   = string.Empty;
    protected string 		        Createcsum     = string.Empty;
    protected bool                  isGetBanner    = false;
    protected bool                  NowConnect     = false;
    protected int                   ErrorCode      = 0;
    protected int                   ott			   = 0;
    protected bool                  ReLoginFlg     = false;
    protected string                Version        = string.Empty;
    protected string                c_cKey         = string.Empty;
    protected string                s_cKey         = string.Empty;
    public    bool                  NonDrawErrorDialog = false;//エラーダイアログの表示/非表示
    protected bool                  NonCreatecKey  = true;

    protected ArrayList             CallBackList   = new ArrayList();
    protected ArrayList             HashtableList  = new ArrayList();
    protected ArrayList             APIActionList  = new ArrayList();
    protected ArrayList             ConnectTypelList = new ArrayList();
    protected IList<string>         CkeyList       = new List<string>();

    public string ServerURL = "http://203.0.113.10/api/";

    public static GalreBexManager Instance
    {
        get{
            // Outside play mode, Instance returns null unless BuildMode is set, so edit-time
            // callers get no manager.
            if( !BuildMode && !Application.isPlaying )
            {
                return null;
            }
            if( instance == null )
            {
                // While no GalreBexManager exists in the scene, this search runs again on every
                // access.
                instance = FindObjectOfType(typeof(GalreBexManager)) as GalreBexManager;
            }
            return instance;
        }
    }
    void Awake()
    {
        // Init runs before GeneratePassword because GeneratePassword calls into the same plugin.
        SecurityPluginBridge.Init();
        c_cKey = GeneratePassword();
    }
    
    public string Getcsum(){
    	return Createcsum;
    }
    /// <summary>
    /// パスワード作成.
    /// </summary>
    /// <returns>作成したパスワード.</returns>
    public string GeneratePassword()
    {
        // Asks the plugin for a password of length 8.
        return GeneratePassword(8);
    }

    public string GeneratePassword(int length)
    {
        var password = string.Empty;
        IntPtr ptrData = IntPtr.Zero;
        int len = 0;
        SecurityPluginBridge.OptimizeMesh(length, ref ptrData, ref len);
        byte[] btImageArray = new byte[len];
        // The bytes must be copied out before FreeData releases the native buffer that ptrData
        // points to.
        System.Runtime.InteropServices.Marshal.Copy(ptrData, btImageArray, 0, len);
        SecurityPluginBridge.FreeData(ref ptrData);

        password = System.Text.Encoding.UTF8.GetString(btImageArray);

        // Every call replaces the client key, so any caller of GeneratePassword also changes what
        // GetClientcKey returns.
        c_cKey = password;
        return password;
    }
    public string GetClientcKey()
    {
        return c_cKey;
    }
    public void SetClientcKey( string _cKey )
    {
        c_cKey = _cKey;
    }
    public string GetServercKey()
    {
        return s_cKey;
    }

}
