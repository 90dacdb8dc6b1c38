/*
 * Test bootstrap for the casino slot. Awake caps the frame rate and deactivates every
 * GoeCasinoSlotScene already present; the coroutine then waits in turn for data tables, icons, the
 * patch list and the P_Common bundle before setting a random friend code and changing scene.
 */
using System.Collections;
using UnityEngine;

public class GoeCasinoSlotTest : MonoBehaviour
{
	public int maxFps = 60;

	private void Awake()
	{
		Application.targetFrameRate = maxFps;
		GoeCasinoSlotScene[] array = (GoeCasinoSlotScene[])Object.FindObjectsOfType(typeof(GoeCasinoSlotScene));
		foreach (GoeCasinoSlotScene goeCasinoSlotScene in array)
		{
			goeCasinoSlotScene.gameObject.SetActive(value: false);
		}
	}

	private void Start()
	{
		StartCoroutine(CasinoSlotTest());
	}

	private IEnumerator CasinoSlotTest()
	{
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
		yield return StartCoroutine(GoeIconManager2.Instance.WaitInit());
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundle("P_Common"));
		// Random.Range with integers excludes the upper bound, giving codes from 100 to
		// 2099999999.
		GoeUserStatusManager.Instance.SetFriendCode(Random.Range(100, 2100000000));
		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.CASINO_SLOT);
	}
}
