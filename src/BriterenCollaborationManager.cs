/*
 * Instance caches a BriterenCollaborationManager; on first use it looks for one already in the
 * scene and, if none exists, creates a GameObject carrying a new one, so the property does not
 * return null.
 */
using UnityEngine;

/*
* BriterenCollaborationManagerクラス
* コラボアプリからの URL スキーム起動を確認する. 起動元の URL は端末から受け取るもので、この環境には
* ないため、これは端末の代役 (stand-in) である: URL スキームで起動されたことはなく、受け取りは起きない.
*/
public class BriterenCollaborationManager : MonoBehaviour
{
    private static BriterenCollaborationManager instance;

    public static BriterenCollaborationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BriterenCollaborationManager)) as BriterenCollaborationManager;
            }
            if (instance == null)
            {
                instance = new GameObject("BriterenCollaborationManager").AddComponent<BriterenCollaborationManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// URL スキームでの起動を確認する.
    /// </summary>
    public void CheckAllUrlSchemeLaunch()
    {
    }
}
