/*
 * A button-driven avatar test. Pressing the first OnGUI button starts two looping coroutines that
 * create avatars and switch their equipment sets. After that, two buttons in its place call
 * Resources.UnloadUnusedAssets and play a skill animation on the "testPlayer" avatar. The other
 * coroutines try create-then-destroy and create-then-recycle cycles with fixed or random timing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeAvatarTest : MonoBehaviour
{
	/// <summary>
	/// Is 0 until the start button is pressed and then 1; it is never reset, so the test can be
	/// started only once.
	/// </summary>
	private int testno;
	/// <summary>
	/// Checked at the end of each pass, so clearing it lets the current pass finish before the loop
	/// stops.
	/// </summary>
	public bool looptest;
	public string bodyAssetName;
	public string[] equipAssetNames;
	public string[] equipAssetNamesB;
	public string playerBodyAssetName;
	public string[] playerEquipAssetNames;
	public string[] playerEquipAssetNamesB;
	public int maxFPS = 60;

	void Awake()
	{
		testno = 0;
	}

	void Start()
	{
		if(maxFPS > 0)
		{
		}
	}

	void Update()
	{	
	}

	void OnGUI()
	{
		if(testno == 0 && GUI.Button(new Rect(10, 100, 150, 100), "Avatar Test"))
		{
			testno = 1;
			StartCoroutine(testAvatar4());
			
			StartCoroutine(testAvatarPlayer());
		}

		if(testno == 1)
		{
			// Uses the start button's rectangle, which is no longer drawn once testno is 1.
			if(GUI.Button(new Rect(10, 100, 150, 100), "UnloadUnusedAssets()"))
			{
				Resources.UnloadUnusedAssets();
			}

			if(GUI.Button(new Rect(10, 230, 150, 100), "action!"))
			{
				playerSkillAction();
			}
		}
	}

	IEnumerator testAvatar()
	{
		BriterenAvatar ava = GoeAvatarManager.Instance.CreateAvatar("testAvatar", true);
		ava.LoadAvatar(bodyAssetName, equipAssetNames);

		yield return new WaitForSeconds(5f);

		GoeAvatarManager.Instance.DestroyAvatar(ava);
	}

	IEnumerator testAvatar2()
	{
		do
		{
			BriterenAvatar ava = GoeAvatarManager.Instance.CreateAvatar("testAvatar", true);
			ava.LoadAvatar(bodyAssetName, equipAssetNames);

			yield return new WaitForSeconds(2f);
			
			// The avatar goes back to the manager with RecycleAvatar instead of being destroyed.
			GoeAvatarManager.Instance.RecycleAvatar(ava);

			yield return new WaitForSeconds(1f);

		}while(looptest);
	}

	IEnumerator testAvatar3()
	{
		do
		{
			BriterenAvatar ava = GoeAvatarManager.Instance.CreateAvatar("testAvatar", true);
			ava.LoadAvatar(bodyAssetName, equipAssetNames);

			// The avatar lives between 0.1 and 2 seconds before it is destroyed.
			yield return new WaitForSeconds(Random.Range(0.1f, 2f));
			
			GoeAvatarManager.Instance.DestroyAvatar(ava);

			yield return new WaitForSeconds(1f);

		}while(looptest);
	}

	IEnumerator testAvatar4()
	{
		do
		{
			// A pass loads equipAssetNames, then 2 s later reloads the same body with
			// equipAssetNamesB, so a pass takes about 4 s.
			BriterenAvatar ava = GoeAvatarManager.Instance.CreateAvatar("testAvatar", true);
			ava.LoadAvatar(bodyAssetName, equipAssetNames);

			yield return new WaitForSeconds(2f);

			ava.LoadAvatar(bodyAssetName, equipAssetNamesB);
			
			yield return new WaitForSeconds(2f);
			
		}while(looptest);
	}

	IEnumerator testAvatarPlayer()
	{
		do
		{
			// The player avatar sits at a fixed position and switches equipment sets every 2.5 s.
			BriterenAvatar ava = GoeAvatarManager.Instance.CreateAvatar("testPlayer", new Vector3(-1.4f, 0.7f, 0f), Quaternion.identity, true);
			ava.LoadAvatar(playerBodyAssetName, playerEquipAssetNames);
			
			yield return new WaitForSeconds(2.5f);
			
			ava.LoadAvatar(playerBodyAssetName, playerEquipAssetNamesB);
			
			yield return new WaitForSeconds(2.5f);
			
		}while(looptest);
	}

	private void playerSkillAction()
	{
		// Looks up the name created in testAvatarPlayer and does nothing if no avatar is returned.
		BriterenAvatar a = GoeAvatarManager.Instance.GetAvatar("testPlayer", true);
		if(a) 
			a.SetSkillAnimation("dash_attack", WrapMode.Once, 0.1f, false);
	}
}
