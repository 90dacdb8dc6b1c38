using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the story SelectStory names (a story prefab in the asset bundles): before a battle as the
/// STORY scene, which goes on to the battle when the player taps through, and in the collection,
/// where a tap just closes it. BGCollider takes the taps while a story shows.
/// </summary>
public class GoeStoryController : BriterenSceneBase
{
	public BoxCollider BGCollider;
	public Transform StoryRoot;

	private GameObject storyObject = null;
	private string storyAsset = string.Empty;

	public override void SceneInit()
	{
		storyAsset = GoeDynamicStatusManager.Instance.SelectStory;
		StartCoroutine(StartStory());
	}

	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}

	private IEnumerator StartStory()
	{
		if (!string.IsNullOrEmpty(storyAsset))
		{
			yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, storyAsset, false));

			GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, storyAsset) as GameObject;
			if (prefab != null)
			{
				storyObject = Instantiate(prefab);
				storyObject.transform.parent = (StoryRoot != null) ? StoryRoot : transform;
				storyObject.transform.localPosition = Vector3.zero;
				storyObject.transform.localScale = Vector3.one;
			}
		}

		if (storyObject == null)
		{
			// 表示するストーリーがない
			EndStory();
			yield break;
		}

		if (BGCollider != null) BGCollider.enabled = true;
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	/// <summary>
	/// 背景タップ: ストーリー終了
	/// </summary>
	public void TapBG()
	{
		if (GoeFadeSingleton.Instance.isFade) return;

		EndStory();
	}

	private void EndStory()
	{
		if (BGCollider != null) BGCollider.enabled = false;
		if (storyObject != null)
		{
			Destroy(storyObject);
			storyObject = null;
		}

		// ストーリーシーンならバトルへ
		if (Scene == GoeSceneManager.SCENE.STORY && !SceneMove)
		{
			SceneMove = true;
			GoeDynamicStatusManager.Instance.SelectStory = string.Empty;
			GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.BATTLE);
		}
	}
}
