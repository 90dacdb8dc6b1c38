/*
 * Extends the previous element so that each candidate sound carries its own type, volume and pitch
 * in the serialized m_SoundDatas list. At run time, RunElement plays one random entry. When
 * onceFlag is set, it plays every entry at volume 0.0002. PlaySound routes each entry by type to
 * PlaySE or PlayVoice, and those route by the "P_" prefix to asset or preset playback. In the
 * editor, editorSetup first removes entries whose name is no longer audioName or a non-empty
 * extension name, then appends entries for new names. For example, audioName "A", extensions ["B",
 * ""] and entries [A, C] give [A, B].
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/BriterenSkillSoundElement4")]
public class BriterenSkillSoundElement4 : BriterenSkillSoundElement3
{
		[Header("BriterenSkillSoundElement4")]
		[SerializeField]
		private List< SoundData > m_SoundDatas = new List<SoundData>();
	
		public override void RunElement()
	{
		if( recoveryFlag == true ) return;
		
		if( onceFlag == true )
		{
			OnceFlagProcess();
			return;
		}
		
		if( m_SoundDatas.Count > 0 )
		{
			// Checking the count first matters, because Random.Range(0, 0) returns 0 and that
			// index would be out of range on an empty list.
			PlaySound( m_SoundDatas[ Random.Range( 0, m_SoundDatas.Count ) ], false );
		}
	}
	
	private	void	OnceFlagProcess()
	{
		for( int i = 0 ; i < m_SoundDatas.Count ; ++i  )
		{
			PlaySound( m_SoundDatas[ i ], true );
		}
	}

	private void PlaySound( SoundData soundData, bool isMinVolume )
	{
		// ほぼほぼ音は鳴らねぇくらい
		float minVolume = 0.0002f;

		// 何もサウンド情報がなかったらダメ
		if( soundData == null )
		{
			return;
		}
		
		// サウンドタイプによって処理を変更する
		switch( soundData.SoundType )
		{
		// Entries typed None or BGM match no case and play nothing. The SoundData constructor
		// leaves m_SoundType at its default, None, so a newly added entry stays silent until its
		// type is set in the Inspector.
		case SoundData.SoundTypes.SE:
			// SEの場合
			PlaySE( soundData.AudioName, ( isMinVolume == false ) ? soundData.AudioVolume : minVolume, soundData.AudioPitch );
			break;
		case SoundData.SoundTypes.Voice:
			// Voiceの場合
			PlayVoice( soundData.AudioName, ( isMinVolume == false ) ? soundData.AudioVolume : minVolume, soundData.AudioPitch );
			break;
		}
	}

	private void PlayVoice( string audioName, float volume, float pitch )
	{
		// サウンドが無ければダメ
		if( GoeSoundManager2.Instance == null ) return;

		if( audioName.IndexOf( "P_" ) == 0 )
		{
			// プロ音の場合は2D音10個とする
			GoeSoundManager2.Instance.PlayAssetVoice( audioName, volume, pitch );
		}
		else
		{
			// プリセットボイスは3D音10個とする
			GoeSoundManager2.Instance.PlayPresetVoice( audioName, volume, pitch );
		}
	}
	
	private void PlaySE( string audioName, float volume, float pitch )
	{
		// サウンドが無ければダメ
		if( GoeSoundManager2.Instance == null ) return;

		if( audioName.IndexOf( "P_" ) == 0 )
		{
			// プロ音の場合は2D音10個とする
			GoeSoundManager2.Instance.PlayAssetSe( audioName, volume, pitch );
		}
		else
		{
			GoeSoundManager2.Instance.PlayPresetSe( audioName, volume, pitch );
		}
	}

	protected override void editorSetup()
	{
		// ベースの編集時関数を呼ぶ
		base.editorSetup();
		
		// 保存されないデータの間引き
		ThinOutSoundDataNotIncludedInSavedDatas();
		
		// サウンド情報を更新する
		if( string.IsNullOrEmpty( audioName ) == false )
		{
			AddSoundData( audioName );
		}
		
		for( int i = 0 ; i < m_AudioExtensionNames.Count ; ++i )
		{
			if( string.IsNullOrEmpty( m_AudioExtensionNames[i] ) == true ) continue;
			
			AddSoundData( m_AudioExtensionNames[i] );
		}
	}
	
	private void AddSoundData( string audioName )
	{
		// Matching is by exact name, so a name that already has an entry is not added twice. That
		// existing entry also keeps its own volume and pitch.
		SoundData soundData = m_SoundDatas.Find( (data) => { return data.AudioName.Equals( audioName ); } );
		
		if( soundData == null )
		{
			// The new entry copies the element's current audioVolume and audioPitch at the moment
			// editorSetup runs.
			m_SoundDatas.Add( new SoundData( audioName, audioVolume, audioPitch ) );
		}
	}
	
	private void ThinOutSoundDataNotIncludedInSavedDatas()
	{
		if( m_SoundDatas.Count > 0  )
		{
			// Matches are collected first and removed afterwards, because removing by index inside
			// the scan loop would shift later items and skip some of them.
			List<SoundData> removeDatas = new List<SoundData>();
			
			// まずは消す対象を見つける
			for( int i = 0 ; i < m_SoundDatas.Count ; ++i )
			{
				if( IsIncludedInSavedDatas( m_SoundDatas[i].AudioName ) == false )
				{
					removeDatas.Add( m_SoundDatas[i] );
				}
			}
			
			// 消す
			for( int i = 0 ; i < removeDatas.Count ; ++i )
			{
				m_SoundDatas.Remove( removeDatas[i] );
			}
		}
	}
	
	private bool IsIncludedInSavedDatas( string audioName )
	{
		// A null or empty name returns false, so entries with no name are always pruned.
		if( string.IsNullOrEmpty( audioName ) == false )
		{
			// 元素材から探す
			if( string.IsNullOrEmpty( this.audioName ) == false && this.audioName.Equals( audioName ) == true )
			{
				return true;
			}
			
			// 追加素材から探す
			string		extensionName	= m_AudioExtensionNames.Find( (name) => { return !string.IsNullOrEmpty( name ) && name.Equals( audioName ); } );
			
			if( string.IsNullOrEmpty( extensionName ) == false )
			{
				return true;
			}
		}
		
		return false;
	}
	
	[System.Serializable]
	private class SoundData
	{
		[SerializeField]
		private SoundTypes m_SoundType;
		[SerializeField]
		private string m_AudioName = string.Empty;
		[SerializeField]
		private float m_AudioVolume = 1.0f;
		[SerializeField]
		private float m_AudioPitch = 1.0f;

		// コンストラクタ
		public SoundData( string audioName, float audioVolume, float audioPitch )
		{
			m_AudioName		= audioName;
			m_AudioVolume	= audioVolume;
			m_AudioPitch	= audioPitch;
		}

		public string AudioName
		{
			get { return m_AudioName; }
		}

		public SoundTypes SoundType
		{
			get { return m_SoundType; }
		}

		public float AudioVolume
		{
			get { return m_AudioVolume; }
		}

		public float AudioPitch
		{
			get { return m_AudioPitch; }
		}
		
		public enum SoundTypes
		{
			None,
			BGM,
			SE,
			Voice,
		}

	}
};
