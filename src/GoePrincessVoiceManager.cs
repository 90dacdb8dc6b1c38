using UnityEngine;
using System.Collections;

/// <summary>
/// 王女ボイス: plays the princess's voice of each scene of play through the sound manager. The
/// voices are those of the princess's model (mst_princess_datas "model_id"): the clip of a voice
/// type is "P_Voice_" + model id + "_" + type name. The player's and the friend's princess are
/// loaded apart; the friend's plays only her skill voice.
/// </summary>
public class GoePrincessVoiceManager : MonoBehaviour
{
	public enum VOICE_TYPE
	{
		SKILL,
		SHOT,
		KICK_BUTTON,
		BATTLE_START,
		BATTLE_CONTINUE,
		BATTLE_WIN,
		BATTLE_LOSE,
		GET_STAR8_DRESS,
	}

	private static GoePrincessVoiceManager instance;

	public static GoePrincessVoiceManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoePrincessVoiceManager)) as GoePrincessVoiceManager;
			}
			return instance;
		}
	}

	/// <summary>Model id of the player's princess, 0 before one is loaded.</summary>
	private int princessModelID;
	private int friendPrincessModelID;
	private bool star8DressLoaded;

	public void InitData()
	{
		princessModelID = 0;
		friendPrincessModelID = 0;
		star8DressLoaded = false;
	}

	private int GetModelID(int princessItemId)
	{
		if (princessItemId <= 0)
		{
			return 0;
		}
		return GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessItemId, "model_id");
	}

	private string GetVoiceName(int modelID, VOICE_TYPE type)
	{
		return "P_Voice_" + modelID + "_" + type;
	}

	public IEnumerator LoadAllPrincessVoice(int princessItemId)
	{
		princessModelID = GetModelID(princessItemId);
		yield break;
	}

	public IEnumerator LoadFriendPrincessVoice(int princessItemId)
	{
		friendPrincessModelID = GetModelID(princessItemId);
		yield break;
	}

	public IEnumerator LoadGetStar8DressVoice()
	{
		star8DressLoaded = true;
		yield break;
	}

	public void PlayVoice(VOICE_TYPE type, float volume, float pitch)
	{
		Play(princessModelID, type, volume, pitch);
	}

	private void Play(int modelID, VOICE_TYPE type, float volume, float pitch)
	{
		if (modelID > 0)
		{
			GoeSoundManager2.Instance.PlayAssetVoice(GetVoiceName(modelID, type), volume, pitch);
		}
	}

	public void PlayPrincessSkillVoice(float volume, float pitch)
	{
		Play(princessModelID, VOICE_TYPE.SKILL, volume, pitch);
	}

	public void PlayFriendPrincessSkillVoice(float volume, float pitch)
	{
		Play(friendPrincessModelID, VOICE_TYPE.SKILL, volume, pitch);
	}

	public void PlayShotVoice(float volume, float pitch)
	{
		Play(princessModelID, VOICE_TYPE.SHOT, volume, pitch);
	}

	public void PlayKickButtonVoice(float volume, float pitch)
	{
		Play(princessModelID, VOICE_TYPE.KICK_BUTTON, volume, pitch);
	}

	public void PlayBattleStartVoice(float volume, float pitch)
	{
		Play(princessModelID, VOICE_TYPE.BATTLE_START, volume, pitch);
	}

	public void PlayBattleContinueVoice(float volume, float pitch)
	{
		Play(princessModelID, VOICE_TYPE.BATTLE_CONTINUE, volume, pitch);
	}

	public void PlayBattleWinVoice()
	{
		Play(princessModelID, VOICE_TYPE.BATTLE_WIN, 1f, 1f);
	}

	public void PlayBattleLoseVoice()
	{
		Play(princessModelID, VOICE_TYPE.BATTLE_LOSE, 1f, 1f);
	}

	public void PlayGetStar8DressVoice(float volume, float pitch)
	{
		if (star8DressLoaded)
		{
			Play(princessModelID, VOICE_TYPE.GET_STAR8_DRESS, volume, pitch);
		}
	}
}
