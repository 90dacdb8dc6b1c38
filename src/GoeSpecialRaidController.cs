/*
 * Places a special-raid model beside the stage icon keyed "999". CreateSpecialRaidStage hides that
 * icon, skips the rest during the tutorial, and picks the first stage event with event_type 13 at
 * or after StartEventStageID. CreateSpecialRaidModel then flags sManager as waiting, loads the
 * asset-bundle avatar named in stagedatas, places it, and shows the icon again. LoadError is
 * cleared only when loading reaches its last step, so any early exit leaves CreateSpecialRaid
 * false.
 */
using UnityEngine;
using System.Collections;

public class GoeSpecialRaidController : MonoBehaviour {
	public GoeStageSelectManager sManager;
	private bool LoadError;
	private float SpecialRaidZPos = -100.0f;

	/// <summary>
	/// スペシャルレイドのステージアイコンをセットしたい
	/// </summary>
	public void CreateSpecialRaidStage()
	{
		// Both flags are cleared first so an early return leaves no load pending; those returns
		// also leave the icon hidden.
		sManager.WaitCreateSpecialRaid = false;
		sManager.CreateSpecialRaid = false;
		Hashtable stageList = sManager.StageIconBaseScript.StageIconTable;
		GoeStageIcon Icon = (GoeStageIcon)stageList[999.ToString()];
		Icon.gameObject.SetActive(false);
		
		// チュートリアルで特別イベント演出は飛ばす
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0 && sManager.sTutorialManager.IsTutorial)
		{
			return;
		}
		
		int sID = 0;
		ArrayList StageEventList = GoeDynamicStatusManager.Instance.StageEventData;
		
		// List order decides: the first qualifying entry wins, and sID stays 0 when none
		// qualifies.
		foreach(Hashtable list in StageEventList)
		{
			//記録通り配列から抜き出し
			int stageId         = (int)list["stage_id"];
			int stageEventType  = (int)list["event_type"];
			
			//イベントステージが開始ステージ以降のものであり、スペシャルレイドであるかをチェック
			if(stageId >= GoeUserStatusManager.Instance.StartEventStageID && stageEventType == 13)
			{
				sID = stageId;
				break;
			}
		}
		
		if(sID == 0)
		{
			return;
		}
		
		StartCoroutine(CreateSpecialRaidModel(sID));
	}
	
	/// <summary>
	/// 特別イベントモデルをロードする
	/// </summary>
	/// <param name="sID">Stage ID.</param>
	private IEnumerator CreateSpecialRaidModel(int sID)
	{
		sManager.SpecialRaidStageID = sID;
		// WaitCreateSpecialRaid stays true until the icon is shown again after the load.
		sManager.WaitCreateSpecialRaid = true;
		sManager.CreateSpecialRaid = true;
		LoadError = true;
		
		// モデルをロード
		yield return StartCoroutine(LoadCpecialRaidModel(sID));
		if(LoadError)
		{
			sManager.CreateSpecialRaid = false;
		}

		GoeStageIcon Icon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[999.ToString()];
		Icon.gameObject.SetActive(true);
		sManager.WaitCreateSpecialRaid = false;
	}
	
	/// <summary>
	/// スペシャルレイドスペシャルモデルを読み込む
	/// </summary>
	private IEnumerator LoadCpecialRaidModel(int sID)
	{
		GoeTableData stageTable = GoeDataTableManager.Instance.GetTableData("stagedatas");
		if(!stageTable.ContainsId(sID))
		{
			// A missing stage row, or an empty or "none" model name, ends the load with LoadError
			// still true.
			yield break;
		}
		string AssetPath = stageTable.GetStringFromId(sID, "event_stage_model_name");
		
		if(string.IsNullOrEmpty(AssetPath) || AssetPath == "none")
		{
			yield break;
		}
		
		yield return StartCoroutine(GoeAvatarManager.Instance.CreateAssetBundleAvatar(gameObject ,AssetPath, AssetPath, transform.position, transform.rotation, true));
		BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar(AssetPath, true);
		ava.myTransform.parent = sManager.StageIconBase.transform;
		GoeStageIcon Icon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[999.ToString()];
		ava.myTransform.localPosition = CreateSprcialRaidPos(Icon.transform.localPosition);
		ava.SetRendererLayer(8);
		ava.SetScale(100);
		GoeGenericFunction.Instance.RotateObject(ava.transform, 15.0f, 227.0f, 16.0f);
		sManager.SpecialRaid = ava;
		// The avatar is shared with sManager and with the area icon controller at index 1.
		sManager.AllAreaIconController[1].SpecialRaid = ava;
		LoadError = false;
	}
	
	/// <summary>
	/// スペシャルレイドの座標を再計算する
	/// </summary>
	/// <returns>The sprcial raid position.</returns>
	/// <param name="_pos">Position.</param>
	private Vector3 CreateSprcialRaidPos(Vector3 _pos)
	{
		Vector3 pos = Vector3.zero;
		GameObject IconBase = sManager.StageIconBaseScript.AreaTrans[0];
		// IconBaseの位置分を補正する
		pos.x = _pos.x + IconBase.transform.localPosition.x + 100.0f;
		pos.y = _pos.y;
		pos.z = SpecialRaidZPos;
		return pos;
	}
}
