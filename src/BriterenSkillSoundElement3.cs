/*
 * Plays one randomly chosen sound effect each time this skill element runs, picking from the
 * inherited audioName plus the serialized extra names. Awake must run first: it builds
 * m_AudioNames from whichever of those names are non-empty, and RunElement and OnceFlagProcess
 * read only that list. PlaySe sends names that start with "P_" to PlayAssetSe and all others to
 * PlayPresetSe.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/BriterenSkillSoundElement3")]
public class BriterenSkillSoundElement3 : BriterenSkillSoundElement2
{
	[Header("BriterenSkillSoundElement3")]
	// サウンド名(アセットバンドル)
	[SerializeField]
	protected	List<string>	m_AudioExtensionNames	= new List<string>();
	
	private List<string>		m_AudioNames			= new List<string>();
	
	// 初期化処理
	protected override void Awake()
	{
		// ベースの初期化
		base.Awake();
		
		// 再生名リストの作成
		m_AudioNames.Clear();
		
		if( string.IsNullOrEmpty( audioName ) == false )
		{
			m_AudioNames.Add( audioName );
		}
		
		for( int i = 0 ; i < m_AudioExtensionNames.Count ; ++i )
		{
			if( string.IsNullOrEmpty( m_AudioExtensionNames[i] ) == true ) continue;
			
			m_AudioNames.Add( m_AudioExtensionNames[i] );
		}
	}
	
	// アセットバンドルの取得依頼
	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		// ベースの処理を呼んでおく
		base.GetAssetBundles( abnames );
		
		if( m_AudioExtensionNames.Count > 0 )
		{
			// Empty entries are added here as well, while Awake leaves them out of the play list.
			abnames.AddRange( m_AudioExtensionNames );
		}
	}

	// 要素開始処理
	public override void RunElement()
	{
		if( recoveryFlag == true ) return;
		
		if( onceFlag == true )
		{
			OnceFlagProcess();
			return;
		}
		
		// The int form of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count-1. With an empty list it returns 0, GetAudioName gives string.Empty, and that name
		// goes down the preset path.
		PlaySe( audioVolume, GetAudioName( Random.Range( 0, m_AudioNames.Count ) ) );
	}
	
	// SE再生
	private	void	PlaySe( float volume, string name )
	{
		if( name.IndexOf( "P_" ) == 0 )
		{
			// プロ音の場合は2D音10個とする
			GoeSoundManager2.Instance.PlayAssetSe( name, volume, audioPitch );
		}
		else
		{
			GoeSoundManager2.Instance.PlayPresetSe( name, volume, audioPitch );
		}
	}
	
	// 単発演出用の処理
	private void OnceFlagProcess()
	{
		for( int i = 0 ; i < m_AudioNames.Count ; ++i )
		{
			// ほぼほぼ音は鳴らねぇくらい
			PlaySe( 0.0002f, m_AudioNames[i] );
		}
	}
	
	// サウンド名の取得
	private	string	GetAudioName( int index )
	{
		if( m_AudioNames.Count > index && index >= 0 )
		{
			return	m_AudioNames[index];
		}
		
		return	string.Empty;
	}
}
