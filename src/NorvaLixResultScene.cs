using UnityEngine;
using System.Collections;

/// <summary>
/// バトル結果画面: the root of the BATTLE_RESULT scene. It takes the player's state before the
/// rewards (NorvaLixResultManager), sends the battle result to the server (the reply saves the
/// new gold, experience and items), then lets the result controller play the experience, drops
/// and treasure; endAction goes back to the world map.
/// </summary>
public class NorvaLixResultScene : BriterenSceneBase
{
	public NorvaLixResultController resultController;

	// 初期化(結果の送信)が終わった.
	public bool FinishResultSceneInit { get; private set; }

	private bool ending = false;

	// The player's state before the rewards is taken as the scene loads, before the screen's
	// controllers start and read it.
	void Awake()
	{
		if (NorvaLixResultManager.Instance) NorvaLixResultManager.Instance.initialize();
	}

	public override void SceneInit()
	{
		FinishResultSceneInit = false;
		StartCoroutine(sceneInit());
	}

	private IEnumerator sceneInit()
	{
		yield return StartCoroutine(NorvaLixManager.Instance.SendBattleResult());
		if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success) {
			Debug.LogWarning("SendBattleResult() 失敗！");
		}
		if (GoeFadeSingleton.Instance) {
			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		}
		FinishResultSceneInit = true;
	}

	/// <summary>
	/// 結果を片付けてワールドマップへ.
	/// </summary>
	public IEnumerator endAction()
	{
		if (ending) yield break;
		ending = true;
		NorvaLixResultManager.Instance.comit();
		yield return null;
		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.STAGE_SELECT);
	}

	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}
}
