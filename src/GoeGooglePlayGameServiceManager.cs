using UnityEngine;

/*
* GoeGooglePlayGameServiceManagerクラス
* Google Play ゲームサービス (実績・リーダーボード). サインインのサービスは使えないため、これはその代役
* (stand-in) である: 常に未サインインで、サインインは失敗し、実績もスコアも送られない.
*/
public class GoeGooglePlayGameServiceManager : MonoBehaviour
{
    private static GoeGooglePlayGameServiceManager instance;

    public static GoeGooglePlayGameServiceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoeGooglePlayGameServiceManager)) as GoeGooglePlayGameServiceManager;
            }
            if (instance == null)
            {
                instance = new GameObject("GoeGooglePlayGameServiceManager").AddComponent<GoeGooglePlayGameServiceManager>();
            }
            return instance;
        }
    }

    public void LoginGooglePlus()
    {
        Debug.Log("play games stand-in: sign-in is not available");
    }

    public void LogoutGooglePlus()
    {
    }

    public void DisconnectGooglePlus()
    {
    }

    public void UnlockAchievement(string id)
    {
    }

    public void ReportScore()
    {
    }

    public void ShowAchievements()
    {
    }

    public void ShowLeaderBoard()
    {
    }
}
