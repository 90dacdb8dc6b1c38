/*
 * Starts the casino poker scene on its own: Awake caps the frame rate, then a coroutine waits in
 * turn for data tables, icons, the patch list and the "P_Common" bundle, sets a random friend
 * code, and switches to the poker scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeCasinoPokerTest : MonoBehaviour
{
    public int maxFps = 60;

    void Awake()
    {
        Application.targetFrameRate = maxFps;
    }

    void Start()
    {
        StartCoroutine(CasinoPokerTest());
    }

    IEnumerator CasinoPokerTest()
    {
        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
        yield return StartCoroutine(GoeIconManager2.Instance.WaitInit());
        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundle("P_Common"));

        // The integer Random.Range excludes its upper bound, so the code falls in 100 to
        // 2099999999.
        GoeUserStatusManager.Instance.SetFriendCode(UnityEngine.Random.Range(100, 2100000000));
        GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.CASINO_POKER);
    }
}
