/*
 * Drives the timed overlays of a battle: each one is shown, kept up for a set number of seconds by
 * a coroutine, then hidden. The wave telop and the free message run as coroutines started by name,
 * so a new call stops the running one first. The EX boss level text and the buff event are
 * returned as IEnumerators for the caller to run or yield on. Init hides every overlay and stops
 * the tutorial finger, and waveGUI.IsViewing stays true from StartWaveEvent until the telop
 * coroutine reaches its end.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 戦闘中のシステム表示: the wave telop (wave number, boss banners, a sub label), the tutorial
/// finger, the enemy pop error line, free messages, the EX boss level text and the buff event.
/// </summary>
public class NorvaLixSystemGUI : NorvaLixGUIBase
{
	/// <summary>
	/// Waveテロップの下に出す一行.
	/// </summary>
	[System.Serializable]
	public class SubWaveLabel
	{
		public UILabel label;
		public bool IsViewing { get; private set; }

		public void ShowLabel(bool sw)
		{
			// The flag follows the last call even when no label is assigned.
			IsViewing = sw;
			if (label) label.gameObject.SetActive(sw);
		}
	}

	/// <summary>
	/// Waveテロップ.
	/// </summary>
	[System.Serializable]
	public class WaveGUI
	{
		public UILabel waveLabel;
		public GoeWaveBossGUI bossGUI;
		public GoeWaveBossGUI exBossGUI;
		/// <summary>
		/// Seconds the wave number and banner stay up after the delay.
		/// </summary>
		public float viewTime = 2.0f;
		public SubWaveLabel subWaveLabel = new SubWaveLabel();
		public bool IsViewing { get; set; }
	}

	public NorvaLixTutorialGUI tutorialGUI;
	public WaveGUI waveGUI = new WaveGUI();
	public UILabel EnemyPopErrorLabel;
	public UILabel freeMessageLabel;
	public UILabel exBossLevelLabel;
	public float exBossLevelTextTime = 1.5f;
	public GameObject buffEventObject;
	public float buffEventTime = 1.0f;

	public void Init()
	{
		waveGUI.IsViewing = false;
		waveGUI.subWaveLabel.ShowLabel(false);
		if (waveGUI.waveLabel) waveGUI.waveLabel.gameObject.SetActive(false);
		if (freeMessageLabel) freeMessageLabel.gameObject.SetActive(false);
		if (exBossLevelLabel) exBossLevelLabel.gameObject.SetActive(false);
		if (buffEventObject) buffEventObject.SetActive(false);
		StopTutorial();
	}

	//------------------------------------------------------------------
	// チュートリアルの指.
	//------------------------------------------------------------------
	public void StartTutorial(NorvaLixTutorialGUI.TutorialAnime anime, Transform target, Vector3 offset, Vector3 vec)
	{
		if (tutorialGUI) tutorialGUI.StartAnimation(anime, target, offset, vec);
	}

	public void StopTutorial()
	{
		// StopAnimation is only called while the finger's object is active.
		if (tutorialGUI && tutorialGUI.gameObject.activeSelf) tutorialGUI.StopAnimation();
	}

	//------------------------------------------------------------------
	// Waveテロップ.
	//------------------------------------------------------------------
	public void StartWaveEvent(GoeStage2.WavePopupType type, int waveNo, float delay)
	{
		// Stopping by name cancels a telop still running, so only the latest wave event finishes
		// and clears IsViewing.
		StopCoroutine("waveEvent");
		waveGUI.IsViewing = true;
		// A coroutine started by name takes one argument, so type, waveNo and delay are packed in
		// this order and unpacked by cast in waveEvent.
		StartCoroutine("waveEvent", new object[] { type, waveNo, delay });
	}

	private IEnumerator waveEvent(object[] args)
	{
		GoeStage2.WavePopupType type = (GoeStage2.WavePopupType)args[0];
		int waveNo = (int)args[1];
		float delay = (float)args[2];
		// A delay of 0 or less shows the telop at once; during a delay IsViewing is already true.
		if (delay > 0f) yield return new WaitForSeconds(delay);
		GoeWaveBossGUI banner = null;
		// Normal waves get no banner; only Boss and ExBoss pick theirs.
		if (type == GoeStage2.WavePopupType.Boss) banner = waveGUI.bossGUI;
		if (type == GoeStage2.WavePopupType.ExBoss) banner = waveGUI.exBossGUI;
		if (waveGUI.waveLabel) {
			// Wave 3 reads "WAVE 3".
			waveGUI.waveLabel.text = "WAVE " + waveNo;
			waveGUI.waveLabel.gameObject.SetActive(true);
		}
		// The banner is started with true here and with false when the view time is over.
		if (banner) banner.StartEvent(true, false);
		yield return new WaitForSeconds(waveGUI.viewTime);
		if (waveGUI.waveLabel) waveGUI.waveLabel.gameObject.SetActive(false);
		if (banner) banner.StartEvent(false, false);
		waveGUI.IsViewing = false;
	}

	//------------------------------------------------------------------
	// メッセージ.
	//------------------------------------------------------------------
	public void DispFreeMessage(string text, float time, Color color)
	{
		if (freeMessageLabel == null) return;
		// Stopping the running timer gives the new text its full time instead of being hidden
		// early by the previous message's timer.
		StopCoroutine("freeMessage");
		freeMessageLabel.text = text;
		freeMessageLabel.color = color;
		freeMessageLabel.gameObject.SetActive(true);
		StartCoroutine("freeMessage", time);
	}

	private IEnumerator freeMessage(float time)
	{
		yield return new WaitForSeconds(time);
		freeMessageLabel.gameObject.SetActive(false);
	}

	// EXボスとプレイヤーのレベル差の表示.
	public IEnumerator WaitExBossLevelText(int playerLevel, int bossLevel)
	{
		if (exBossLevelLabel == null) yield break;
		// A player at level 40 against a boss at 55 reads "Lv40 VS Lv55".
		exBossLevelLabel.text = "Lv" + playerLevel + " VS Lv" + bossLevel;
		exBossLevelLabel.gameObject.SetActive(true);
		yield return new WaitForSeconds(exBossLevelTextTime);
		exBossLevelLabel.gameObject.SetActive(false);
	}

	// バフ付与の演出.
	public IEnumerator StartBuffEvent()
	{
		// With no object assigned the coroutine ends at once, so a caller yielding on it is not
		// held up.
		if (buffEventObject == null) yield break;
		buffEventObject.SetActive(true);
		yield return new WaitForSeconds(buffEventTime);
		buffEventObject.SetActive(false);
	}
}
