/*
 * Turns a skill camera background on or off through the battle camera script, keyed by bgID. In
 * the on modes, RunElement starts from this element's own prefab and display time. It then
 * replaces them with the first specialStageBgList entry matching the current stage and wave.
 * setCameraBg then starts the background, ends this ID, or ends all backgrounds, according to
 * bgMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル.カメラBG.をON/OFFさせる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Camera/BriterenSkillCameraBgElement")]
public class BriterenSkillCameraBgElement : BriterenSkillBaseElement2
{
	public enum Mode
	{
		BgOn,
		BgOff,
		BgAllOff,           // 別IDのバックグラウンドをすべて削除
		BgOnNoneOtherRunning,   // 他のバックグラウンドが定義されていないならばON、あるならば何もしない
	}

	/// <summary>
	/// Per-stage override; waveId is compared against the manager's wave index plus one, so it
	/// counts from 1.
	/// </summary>
	[System.Serializable]
	public class SpecialStageBg
	{
		public int			stageId				= 0;
		public int			waveId				= 0;
		public GameObject	bgPrefab			= null;
		public string		bgPrefabAssetName	= null;
		public float		dispTime			= 3.0f;
	}

	public int bgID;
	public Mode bgMode = Mode.BgOn;
	public GameObject bgPrefab = null;
	public string bgPrefabAssetName = null;
	public float dispTime = 3.0f;

	public List<SpecialStageBg> specialStageBgList = new List<SpecialStageBg>();

	
	public override void GetAssetBundles (ArrayList abnames)
	{
		// The default name and every override's name are reported, since any of them may be chosen
		// at run time.
		abnames.Add (bgPrefabAssetName);
		
		if (specialStageBgList != null) {
			for (int i = 0; i < specialStageBgList.Count; i++) {
				abnames.Add (specialStageBgList[i].bgPrefabAssetName);
			}
		}
	}
	
	public override void RunElement ()
	{
		if (onceFlag) {
			return;	// 発動済み
		}
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		
		
		SpecialStageBg	bginfo	= null;
		
		// In the off modes, and in BgOnNoneOtherRunning while a background is running, bginfo
		// stays null; the off branches of setCameraBg do not read it.
		if (bgMode == Mode.BgOn || (bgMode == Mode.BgOnNoneOtherRunning && !NorvaLixManager.Instance.GetCameraScr().CheckCameraBgRunning())) {
			bginfo				= new SpecialStageBg();
			bginfo.bgPrefab		= bgPrefab;
			bginfo.bgPrefabAssetName	= bgPrefabAssetName;
			bginfo.dispTime		= dispTime;
			
			if (specialStageBgList != null && specialStageBgList.Count > 0) {
				int	targetStageId	= NorvaLixManager.Instance.nowStageID;
				// Wave index 0 matches an entry whose waveId is 1.
				int	targetWave		= NorvaLixManager.Instance.nowWaveIndex+1;
				for (int i = 0; i < specialStageBgList.Count; i++) {
					SpecialStageBg	stageBg	= specialStageBgList[i];
					if (stageBg.stageId == targetStageId && stageBg.waveId == targetWave) {
						bginfo	= stageBg;
						break;
					}
				}
			}
		}
		
		setCameraBg (bginfo);
	}
	
	
	private void setCameraBg (SpecialStageBg bginfo)
	{
		NorvaLixManager	bm	= NorvaLixManager.Instance;
		
		if (bm == null) {
			return;
			
		} else {
			if (bgMode == Mode.BgOn || (bgMode == Mode.BgOnNoneOtherRunning && !bm.GetCameraScr().CheckCameraBgRunning())) {
				GameObject	prefab	= bginfo.bgPrefab;
				
				// A direct prefab reference wins; the asset bundle is looked up by name only when
				// no prefab is set.
				if (prefab == null && !string.IsNullOrEmpty (bginfo.bgPrefabAssetName)) {
					prefab			= BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, bginfo.bgPrefabAssetName) as GameObject;
				}
				
				bm.GetCameraScr().StartCameraBg (prefab, bgID, bginfo.dispTime, GetTopSkillManager(), myTransform.position);
				
			} else if (bgMode == Mode.BgOff) {
				// BgOff ends only the background with this bgID, while BgAllOff ends them all.
				bm.GetCameraScr().EndCameraBg (bgID);
			} else if (bgMode == Mode.BgAllOff) {
				bm.GetCameraScr().EndAllCameraBg(true);
			}
		}
	}
}
