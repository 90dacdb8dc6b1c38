/*
 * Plays the VoiceType voice with the set pitch, replacing the volume with the fixed 0.0002 when
 * onceFlag is set.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/BriterenSkillPrincessVoiceElement2")]
public class BriterenSkillPrincessVoiceElement2 : BriterenSkillBaseElement2
{
	public GoePrincessVoiceManager.VOICE_TYPE VoiceType;
	public float voiceVolume = 1.0f;	// ボイスの音量
	public float voicePitch = 1.0f;	// ボイスのピッチ

	// エレメント実行時の処理
	public override void RunElement()
	{
		if (recoveryFlag) {
			return;
		}

		float volume = voiceVolume;
		if (onceFlag) {
			volume = 0.0002f;
		}
		
		if (GoePrincessVoiceManager.Instance != null) {
			GoePrincessVoiceManager.Instance.PlayVoice(VoiceType, volume, voicePitch);
		}
	}
}
