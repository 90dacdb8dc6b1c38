/*
 * Plays the princess skill voice for the owning princess controller, choosing the friend or player
 * version by princess type; any other type plays nothing.
 */
using UnityEngine;


[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/BriterenSkillPrincessSkillVoiceElement2")]
public class BriterenSkillPrincessSkillVoiceElement2 : BriterenSkillBaseElement2
{
	public float voiceVolume = 1.0f;	// ボイスの音量
	public float voicePitch = 1.0f;	// ボイスのピッチ

	// エレメント実行時の処理
	public override void RunElement()
	{
		if (GoePrincessVoiceManager.Instance == null) {
			return;
		}
		if (recoveryFlag) {
			return;
		}

		// 音量設定
		float volume = voiceVolume;
		// With onceFlag set, the fixed 0.0002 replaces voiceVolume, and the pitch is kept.
		if (onceFlag) {
			volume = 0.0002f;
		}

		if (NorvaLixManager.Instance == null) {
			return;
		}
		if (parentBattleController == null) {
			return;
		}
		GoePrincessBattleController2 script = parentBattleController as GoePrincessBattleController2;
		if (script == null) {
			return;
		}
		GoePrincessBattleController2.PrincessType ptype = script.GetPrincessType();

		if (ptype == GoePrincessBattleController2.PrincessType.Friend) {
			GoePrincessVoiceManager.Instance.PlayFriendPrincessSkillVoice(volume, voicePitch);

		} else if (ptype == GoePrincessBattleController2.PrincessType.Player) {
			GoePrincessVoiceManager.Instance.PlayPrincessSkillVoice(volume, voicePitch);
		}
	}
}
