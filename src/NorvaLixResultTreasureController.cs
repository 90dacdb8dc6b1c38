using UnityEngine;
using System.Collections;

/// <summary>
/// お宝獲得画面: the treasure step of the result screen. Its chest icon controllers hand out the
/// chests one by one (or all at once); a tap skips the animations; when every chest is taken the
/// result scene ends.
/// </summary>
public class NorvaLixResultTreasureController : NorvaLixResultBase
{
	public NorvaLixResultScene resultScene;
	public BriterenResultTreasureIconController[] iconControllers;

	// 新アイテム獲得の演出中.
	public bool isNewItemGetPerform = false;

	private bool skip = false;
	private bool isGetAllAction = false;
	private bool isEnd = false;

	void Awake()
	{
		foreach (BriterenResultTreasureIconController c in iconControllers) {
			if (c) c.TreasureController = this;
		}
	}

	void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
	}

	public bool CheckSkip()
	{
		return skip;
	}

	// 全部取る.
	public void getAllAction()
	{
		if (isGetAllAction) return;
		isGetAllAction = true;
		foreach (BriterenResultTreasureIconController c in iconControllers) {
			if (c) c.getAllAction(this);
		}
	}

	void Update()
	{
		if (isEnd) return;
		foreach (BriterenResultTreasureIconController c in iconControllers) {
			if (c && (!c.IsEmpty() || c.IsAnimation())) return;
		}
		isEnd = true;
		StartCoroutine(resultScene.endAction());
	}

	private void inputTouchDownEvent(Vector2 pos)
	{
		if (isGetAllAction) skip = true;
	}
}
