/*
 * Controls background music from a skill element, returning early when recoveryFlag or onceFlag is
 * set. In Stop mode the current music is stopped through GoeSoundManager2, using bgmFadeTime as
 * the fade.
 */
using UnityEngine;

//--------------------------------------------------
//BGMを操作する
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/BriterenSkillBgmElement")]
public class BriterenSkillBgmElement : BriterenSkillBaseElement2{
	//効果音再生モード.
	public enum BgmPlayMode
	{
		Play,	//再生.
		Stop,	//停止.
	}
	
	public BgmPlayMode bgmPlayMode = BgmPlayMode.Play;//再生モード.
	
	public string bgmName;//再生するファイルの名前.
	public float bgmFadeTime = 0.0f;//BGM停止時のフェードアウト時間.
	public float bgmVolume = 1.0f;	//再生ボリューム.
	public float bgmPitch = 1.0f;//再生するのピッチ.
	
	//実行
	public override void RunElement()
	{
		//既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ){
			return;
		}
		//発動済みだったら抜ける.
		if( onceFlag == true ){
			return;
		}
		
		//停止モードの時は停止させる.
		if( bgmPlayMode == BgmPlayMode.Play )
		{
			// Play mode only logs a warning; no music is started here.
			Debug.LogWarning("現在BGM再生はサポートしていません！");
		}
		else if( bgmPlayMode == BgmPlayMode.Stop )
		{
			//指定停止処理.
			GoeSoundManager2.Instance.StopBgm(bgmFadeTime);
		}
	}
}
