/*
 * Keeps one scene instance that tracks whether a banner should be on screen and rebuilds it when
 * needed. DispBunner and app resume only raise flags, and LateUpdate acts on them: it stops any
 * pending build, destroys the old banner and starts the createBanner coroutine with a 0.1 second
 * delay. A banner that is showing is also rebuilt when both the orientation and the screen size
 * differ from those recorded at its last build. createBanner records the size and orientation
 * first, then picks the landscape or portrait builder.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// AdMob管理
/// </summary>
public class GoeAdMobManager : MonoBehaviour
{

    static GoeAdMobManager instance = null;

    /// <summary>
    /// インスタンス 取得
    /// </summary>
    /// <value>The instance.</value>
    public static GoeAdMobManager Instance { get {
            // Outside play mode this returns null, so editor code never searches the scene.
            if (! Application.isPlaying)
                return null;

			// Awake may not have run yet, and OnDestroy clears the cache, so the instance falls
			// back to a scene search.
			if (instance == null)
		        instance = FindObjectOfType(typeof(GoeAdMobManager)) as GoeAdMobManager;
            return instance;
        }
    }
		
    bool	dispBanner;		// バナー表示してるかどうか
    bool	restartBanner;	// バナー作り直してほしい

    int		screenWidth;	// バナーを作った時の画面の大きさ
    int		screenHeight;
    ScreenOrientation oldOrientation;

    void Awake()
    {
        instance = this;

        dispBanner = false;

        oldOrientation = ScreenOrientation.Unknown;
    }

    void OnDestroy()
    {
		instance = null;

		HideBunner ();
	}
	
    void Start()
    {
    }

    void LateUpdate()
    {
        // 回りくどいがココで対応する必要がでたので

        if (restartBanner)
        {
            restartBanner = false;

            // StopCoroutine with a string only stops coroutines started with a string, which is
            // why both restarts below start createBanner by name.
            StopCoroutine("createBanner");

            destroyBanner();
            StartCoroutine("createBanner", 0.1f);
        }
        else if (dispBanner && Screen.orientation != oldOrientation)
        {
            // An orientation change alone is not enough: the banner is rebuilt only if the size
            // also differs from what createBanner recorded.
            if (Screen.width != screenWidth || Screen.height != screenHeight)
            {
                StopCoroutine("createBanner");

                destroyBanner();
                StartCoroutine("createBanner", 0.1f);
            }
        }
    }

    public void DispBunner()
    {
        // Calling this while the banner is already shown does nothing, so repeated calls don't
        // restart the banner.
        if(!dispBanner) {
            dispBanner = true;
            restartBanner = true;
        }
    }

    public void HideBunner()
	{
		if (dispBanner) {
            dispBanner = false;

            StopCoroutine("createBanner");

            destroyBanner();
		}
	}

    void OnApplicationPause(bool isPaused)
    {
        if (dispBanner)
        {
            if (! isPaused) {
                restartBanner = true;
            }
            else {
                // On pause the banner is only hidden and dispBanner stays true, so on resume
                // restartBanner triggers a full rebuild.
                hideBanner(true);
            }
        }
    }

    IEnumerator createBanner(float delay)
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // Recorded before the delay, so LateUpdate compares later screens against the state at the
        // start of this build.
        oldOrientation = Screen.orientation;

        if (! dispBanner)
            yield break;

        if(delay > 0.01f)
            yield return new WaitForSeconds (delay);

        init ();

        // Unknown and face-up or face-down orientations match no case, so no banner is built for
        // them.
        switch (oldOrientation) {
        case ScreenOrientation.LandscapeLeft:
        case ScreenOrientation.LandscapeRight:
            createBannerH();
            break;
        case ScreenOrientation.Portrait:
        case ScreenOrientation.PortraitUpsideDown:
            createBannerV();
            break;
        }

        yield break;
    }

    void init()
    {
    }

    void createBannerH ()
    {
    }

    void createBannerV ()
    {
    }

    void destroyBanner()
    {
    }

    void hideBanner(bool hide)
    {
    }
}
