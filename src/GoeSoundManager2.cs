using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サウンド管理: BGM, sound effects and voices by clip name, each scaled by its master volume (0 to
/// 1, set by the options). There is no sound device behind it: what plays, at which volume and
/// pitch, is kept. Looping sounds and the voice keep the id the Play call returned until they
/// are stopped; one BGM and one voice play at a time.
/// </summary>
public class GoeSoundManager2 : MonoBehaviour
{
	private static GoeSoundManager2 instance;

	public static GoeSoundManager2 Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeSoundManager2)) as GoeSoundManager2;
			}
			return instance;
		}
	}

	/// <summary>
	/// A sound started by a Play call.
	/// </summary>
	public class SoundInfo
	{
		public int ID;
		public string Name;
		public float Volume;
		public float Pitch;
	}

	public float bgmMasterVolume = 1f;
	public float seMasterVolume = 1f;
	public float voiceMasterVolume = 1f;

	/// <summary>The BGM playing, or null.</summary>
	public SoundInfo Bgm { get; private set; }
	/// <summary>The voice playing, or null.</summary>
	public SoundInfo Voice { get; private set; }
	/// <summary>The last sound effect played.</summary>
	public SoundInfo LastSe { get; private set; }
	/// <summary>Looping sound effects by id.</summary>
	public Dictionary<int, SoundInfo> Loops = new Dictionary<int, SoundInfo>();

	private int lastID;
	private float bgmBaseVolume;

	private SoundInfo NewSound(string name, float volume, float pitch)
	{
		SoundInfo info = new SoundInfo();
		info.ID = ++lastID;
		info.Name = name;
		info.Volume = volume;
		info.Pitch = pitch;
		return info;
	}

	/// <summary>
	/// BGM再生. The same BGM already playing goes on.
	/// </summary>
	public void PlayAssetBgm(string name, float volume)
	{
		bgmBaseVolume = volume;
		if (Bgm != null && Bgm.Name == name)
		{
			Bgm.Volume = volume * bgmMasterVolume;
			return;
		}
		Bgm = NewSound(name, volume * bgmMasterVolume, 1f);
	}

	public void StopBgm(float fadeTime)
	{
		Bgm = null;
	}

	public bool CheckPlayBGM()
	{
		return Bgm != null;
	}

	/// <summary>
	/// Sets the volume of the BGM playing to its own volume times rate.
	/// </summary>
	public void ChangeBGMVolume(float rate)
	{
		if (Bgm != null)
		{
			Bgm.Volume = bgmBaseVolume * rate;
		}
	}

	public int PlayAssetSe(string name, float volume = 1f, float pitch = 1f)
	{
		LastSe = NewSound(name, volume * seMasterVolume, pitch);
		return LastSe.ID;
	}

	public int PlayPresetSe(string name, float volume = 1f, float pitch = 1f)
	{
		return PlayAssetSe(name, volume, pitch);
	}

	public int PlayAssetLoopSe(string name, float volume, float pitch)
	{
		SoundInfo info = NewSound(name, volume * seMasterVolume, pitch);
		Loops[info.ID] = info;
		return info.ID;
	}

	public void StopLoop(int id)
	{
		Loops.Remove(id);
	}

	/// <summary>
	/// ボイス再生: the voice playing stops.
	/// </summary>
	public int PlayAssetVoice(string name, float volume, float pitch)
	{
		Voice = NewSound(name, volume * voiceMasterVolume, pitch);
		return Voice.ID;
	}

	public int PlayPresetVoice(string name, float volume, float pitch)
	{
		return PlayAssetVoice(name, volume, pitch);
	}

	public void StopVoice(int id)
	{
		if (Voice != null && Voice.ID == id)
		{
			Voice = null;
		}
	}

	/// <summary>
	/// Stops the looping sound or the voice of the id.
	/// </summary>
	public void Stop(int id, float fadeTime)
	{
		StopLoop(id);
		StopVoice(id);
	}
}
