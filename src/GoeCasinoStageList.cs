/*
 * Shows a scrollable list of casino stages and reports the player's choice back by message.
 * SetUpStageList stores a target object and a method name. On the first call it also builds one
 * button per casino event stage plus the fixed entry 99999, then plays the open tweens and the
 * mask. A stage tap or a cancel (back button, mask tap or Android back key) plays the tweens in
 * reverse, closes the mask and calls Target.SendMessage(Function, id), with -1 meaning cancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using NorvaLix;

public class GoeCasinoStageList : MonoBehaviour
{
	public GameObject		CasinoStageListButtonPrefab;
	public GameObject		ListRoot;
	public TweenPosition	MainTween;
	public TweenPosition	BackTween;
	public UIDraggablePanel	DraggablePanel;
	public GoeMaskAnimation ma;

	private List<int>		CasinoStageIDList			= new List<int>();
	private CasinoGameType	GameType					= CasinoGameType.Other;
	private bool			DrawCasinoStageList			= false;
	private GameObject		Target						= null;
	private string			Function					= null;
	/// <summary>
	/// Built once and reused for later openings; cleared in Awake.
	/// </summary>
	private List<GameObject>CasinoStageButtonList		= new List<GameObject>();
	private Vector3			StartPos					= new Vector3(-20f,130,-20f);
	private float			yInterval					= 140f;
	private int				SpringStartNum				= 4;

	private void	Awake()
	{
		CasinoStageButtonList.Clear();
	}

	void OnEnable()
	{
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	/// <summary>
	/// カジノリスト初期化
	/// </summary>
	public	void	SetUpStageList(CasinoGameType _type,GameObject _target,string _function)
	{
		GameType					= _type;
		Target						= _target;
		Function					= _function;
		DrawCasinoStageList			= true;

		// Buttons are built only when none exist, so a later call with a different _type keeps the
		// first list.
		if(CasinoStageButtonList.Count <= 0)
		{
			CheckCasinoEventStage();
			CreateCasinoStageList();
		}

		MainTween.Play(true);
		BackTween.Play(true);

		GoeMaskManager.Instance.OpenMask(this.ma, 0.3f,0.5f);
	}

	/// <summary>
	/// カジノのリストが必要かチェック
	/// </summary>
	private	void			CheckCasinoEventStage()
	{
		CasinoStageIDList.Clear();

		ArrayList EventStageList = GoeDynamicStatusManager.Instance.StageEventData;
		// Each entry is read as a Hashtable holding int values under stage_id and event_type; a
		// null list is treated as empty.
		if (EventStageList == null) { EventStageList = new ArrayList(); }

		foreach(Hashtable CasinoStage in EventStageList)
		{
			int		CasinoStageID		= (int)CasinoStage["stage_id"];
			int		EventType			= (int)CasinoStage["event_type"];
			
			//カジノじゃなかったら抜ける
			if (EventType != (int)NorvaLix.EventStageType.Casino) { continue; }

			//引いたスロット演出であるイベントはリストに表示しない
			if (CasinoStageID == (int)GameType) 
			{ 
				continue; 
			}

			CasinoStageIDList.Add(CasinoStageID);
		}

		//カジノはデフォルトで追加
		CasinoStageIDList.Add(99999);

		// Sorted ascending, so 99999 comes after every smaller event stage ID.
		CasinoStageIDList.Sort();

		//リストの個数によって、バネ機能をオンかオフにするか決める
		if(CasinoStageIDList.Count >= SpringStartNum)
		{
			DraggablePanel.enabled = true;
		}
		else
		{
			DraggablePanel.enabled = false;
		}
	}

	private	void	CreateCasinoStageList()
	{
		for (int i = 0; i < CasinoStageIDList.Count; i++)
		{	
			GameObject CasinoStageListButton = Instantiate(CasinoStageListButtonPrefab);
			if(CasinoStageListButton == null) { continue; }

			CasinoStageListButton.transform.parent	= this.ListRoot.transform;
			CasinoStageListButton.transform.localScale = Vector3.one;
			CasinoStageListButton.transform.localPosition = CreatePosition(i);

			int		CasinoStageID					= CasinoStageIDList[i];
			GoeCasinoStageListButton script			= CasinoStageListButton.GetComponent<GoeCasinoStageListButton>();

			if(script == null) { continue; }

			// The name passed here must match TapCasinoStageButotn exactly, because the button
			// calls it through SendMessage.
			script.SetUpButton(CasinoStageID,this.DraggablePanel,this.gameObject,"TapCasinoStageButotn");
			CasinoStageButtonList.Add(CasinoStageListButton);

		}
	}

	/// <summary>
	/// Stacks buttons downward from StartPos: index 0 sits at y 130, index 1 at -10 and index 2 at
	/// -150.
	/// </summary>
	private	Vector3	CreatePosition(int index)
	{
		Vector3 Pos = StartPos;
		Pos.y		-= (yInterval * index);
		return Pos;
	}

	public	void	SetBackButtonZPos(float _zPos)
	{
		Vector3		Temp = this.BackTween.transform.localPosition;
		Temp.z			= _zPos;
		this.BackTween.transform.localPosition = Temp;
		// The tween's from and to get the same z; otherwise playing BackTween would move the
		// button back to its old depth.
		this.BackTween.from.z = _zPos;
		this.BackTween.to.z = _zPos;
	}

	/// <summary>
	/// エラー識別
	/// </summary>
	void	CasinoEnterError(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}


	/// <summary>
	/// カジノ用ボタンが押された
	/// </summary>
	private void TapCasinoStageButotn(int	sID)
	{
		if(DrawCasinoStageList == false) { return; }

		//演⼊中はボタンが押されたらウインドウは出さない（演出を緩衝させるため）
		if(this.MainTween.enabled || this.BackTween.enabled) { return; }

		//定額⼊場確認
		if(sID != 99999)
		{
			int							errorCode			= 0;
			string						errorMessage		= "";
			System.Collections.ArrayList getArrayList		= new System.Collections.ArrayList();

			// ステージ⼊場制限を考慮した場合の問題点を取得
			getArrayList = GoeGenericFunction.Instance.CasinoAdmissionLimitCheck(sID,out errorCode,out errorMessage);
			// Any code other than 1 shows an OK dialog with the returned arguments and leaves the
			// list open; the dialog's callback only removes the dialog.
			if(errorCode != 1)
			{
				CallBack.CallBack	_callBack;
				_callBack = new CallBack.CallBack(CasinoEnterError);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK,_callBack,20000113,getArrayList);

				return;
			}
		}

		DrawCasinoStageList 	= false;

		//SE
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1, 1);

		this.MainTween.Play(false);
		this.BackTween.Play(false);

		GoeMaskManager.Instance.CloseMask(this.ma, 0.3f);

		Target.SendMessage(Function,sID);
	}

	/// <summary>
	/// キャンセルボタンが押された
	/// </summary>
	private void TapBackButton()
	{
		if(DrawCasinoStageList == false) { return; }
		
		//演⼊中はボタンが押されたらウインドウは出さない（演出を緩衝させるため）
		if(this.MainTween.enabled || this.BackTween.enabled) { return; }
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1, 1);

		this.MainTween.Play(false);
		this.BackTween.Play(false);

		GoeMaskManager.Instance.CloseMask(this.ma, 0.3f);

		Target.SendMessage(Function,-1);
	}

	private void TapMask()
	{
		TapBackButton();
	}

	/// <summary>
	/// AndroidBack
	/// </summary>
	void inputBackButtonEvent()
	{
		TapBackButton();
	}
}
