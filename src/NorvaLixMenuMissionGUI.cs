/*
 * Fills the battle pause menu's mission panel: the stage name, the wave counter, three mission
 * rows with star sprites and an optional stage-buff label. SetBattleInfo writes the labels and
 * passes the buff values to SetStageBuffInfo. SetStageBuffInfo decides whether a buff text exists
 * and arms a countdown. While the window is shown, Update then swaps the wave label and the buff
 * label every switchTime seconds. ShowToCenterPosition moves the root to the centre when the
 * window opens. On close it schedules ResetCenterPosition, which restores a horizontal position
 * chosen by battle type and the stored vertical position.
 */
using UnityEngine;

public class NorvaLixMenuMissionGUI : NorvaLixGUIBase
{
	public UILabel				stageLabel;					// ステータス
	public UILabel				waveLabel;					// ウェーブ
	public UILabel				stageBuffLabel;				// ステータス

	public	UILabel		MissionLabel1;
	public	UILabel		MissionLabel2;
	public	UILabel		MissionLabel3;
	public	UISprite	MissionSprite1;
	public	UISprite	MissionSprite2;
	public	UISprite	MissionSprite3;
	public	BriterenScreenRotationStretch			battlePauseMenuRoot;				// フォントスケール変更する用
	
	private Vector3 savepositionH = new Vector3();	// 戻す位置保存
	private Vector3 savepositionV = new Vector3();	// 戻す位置保存

	public string enableSpriteName   = "ic_mission_star01_b";
	public string disableSpriteName  = "ic_mission_star01_a";

	private float				SwitchTimeCount { get; set; }
	public float				switchTime;
	private bool				StageBuffFlag { get; set; }
	private bool				DrawStageBuffLabel { get; set; }

	public	TweenPosition	AttributePanelTween;

	/// <summary>
	/// Horizontal resting positions for the panel root; attribute battles use the one further left,
	/// chosen in ShowToCenterPosition and SetContinueTimePosition.
	/// </summary>
	private Vector3 NormalMissionPosition = new Vector3(-140, 0, 0);
	private Vector3 AttributeMissionPosition = new Vector3(-230, 0, 0);

	private void Start()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleMenuMissionGUI = this;
	}

	private void OnDestroy()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleMenuMissionGUI = null;
	}
	
	protected override void Update()
	{
		base.Update();
		
		UpdateStageBuff();
	}
	
	// 始まってからしばらくしたらステージバフのラベルを出す
	private void UpdateStageBuff()
	{
		if( !isShow ) return;
		if( !StageBuffFlag ) return;
		
		if( stageBuffLabel == null ) return;

		// Counts down by frame time; once below zero the two labels trade visibility and the timer
		// restarts, e.g. with switchTime 3 each label stays up about three seconds.
		SwitchTimeCount -= Time.deltaTime;
		if( SwitchTimeCount < 0 )
		{
			DrawStageBuffLabel = !DrawStageBuffLabel;
			
			if( DrawStageBuffLabel )
			{
				waveLabel.gameObject.active = false;
				stageBuffLabel.gameObject.active = true;
			}
			else
			{
				waveLabel.gameObject.active = true;
				stageBuffLabel.gameObject.active = false;
			}
			
			SwitchTimeCount = switchTime;
		}
	}


	public override void ChangeScreenRotation( ScreenRotation sr )
	{
		base.ChangeScreenRotation( sr );

		// フォントスケール変更する用
		BroadcastMessage( "ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver );
	}

	//ミッションクリア状況表示
	public void SetMissionClear( int no, bool sw )
	{
		// Mission numbers here are 1-based, unlike setMissionInfo's 0-based index; values outside
		// 1 to 3 are ignored.
		if( no < 1 || no > 3 ) return;

		UISprite spr = null;
		switch( no )
		{
		case 1 : spr = MissionSprite1; break;
		case 2 : spr = MissionSprite2; break;
		case 3 : spr = MissionSprite3; break;
		}
		if( spr )
		{
			if( sw ) spr.spriteName = enableSpriteName;
			else     spr.spriteName = disableSpriteName;
		}
	}
	
	// ミッションクリア状況表示
	public void SetMissionClear( int stageid, int stagelv )
	{
		for( int i = 0; i < 3; i++ )
		{
			// The star state comes from oldCompleteMissions, so a row shows as cleared only if
			// that mission was already completed before this battle.
			int missionId = GoeDynamicStatusManager.Instance.BattleData.missions[i];
			int missionValue = GoeDynamicStatusManager.Instance.BattleData.missionValues[i];
			bool sw = false;
			
			//現在、クリアしているステージならクリア表示
			sw = GoeDynamicStatusManager.Instance.BattleData.oldCompleteMissions[i] > 0;
			
			setMissionInfo( missionId, missionValue, i, sw );
		}
	}
	
	private void setMissionInfo( int missionid, int missionValue, int index, bool sw )
	{
		UISprite spr = null;
		UILabel label = null;
		
		switch( index )
		{
		case 0 :
			spr   = MissionSprite1;
			label = MissionLabel1;
			break;
		case 1 :
			spr   = MissionSprite2;
			label = MissionLabel2;
			break;
		case 2 :
			spr   = MissionSprite3;
			label = MissionLabel3;
			break;
		}

		// A mission id of 0 or less leaves both the label and the sprite of that row untouched.
		if( missionid > 0 )
		{
			int textid = GoeDataTableManager.Instance.GetIntFromLabel( "missions", missionid, "text_id" );
			if( textid > 0 )
			{
				// For every mission except id 1000, a value of 0 or less selects the text id 10
				// above the table's, e.g. text_id 500 becomes 510.
				if( missionid != 1000 )
				{
					if( missionValue <= 0 ) textid = textid + 10;
				}

				string str = GoeDataTableManager.Instance.GetText( textid );
				if( label )
				{
					if( str.IndexOf("%d") >= 0 ) str = str.Replace("%d",missionValue.ToString());
					label.text = str;
				}
			}
			else
			{
				if( label ) label.text = "-";
			}

			if( spr )
			{
				if( sw ) spr.spriteName = enableSpriteName;
				else     spr.spriteName = disableSpriteName;
			}
		}
	}

	// バトルの情報を入れる
	public void SetBattleInfo( int stageId, int nowWave, int maxWave, int stageCoinBuff, int stageDropBuff )
	{
		if( stageLabel == null || waveLabel == null || stageBuffLabel == null ) return;

		if( ! GoeDataTableManager.Instance.ContainsId( "stagedatas", stageId ) ) return;

		// nowWave arrives 0-based; it is shifted to 1-based and capped, so nowWave 4 with maxWave
		// 5 shows 5/5, and nowWave 5 also shows 5/5.
		nowWave++;
		if( nowWave > maxWave ) nowWave = maxWave;
		
		// ステージ名
		stageLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel( "stagedatas", stageId, "stage_name_id" ));

		// ウェーブ数
		string str = GoeDataTableManager.Instance.GetText(4000136);
		string text = nowWave + "/" + maxWave;
		waveLabel.text = str.Replace("%d", text);
		
		//ステージバフ情報を保存
		SetStageBuffInfo( stageCoinBuff, stageDropBuff );
	}

	//ステージバフ情報
	public void SetStageBuffInfo( int stageCoinBuff, int stageDropBuff )
	{
		// Reset first so a stage without a buff stops any alternation left over from an earlier
		// call.
		StageBuffFlag = false;
		DrawStageBuffLabel = false;
		
		if( stageBuffLabel == null ) return;
		
		//最初はdefaultのラベルを出しておく
		waveLabel.gameObject.active = true;
		stageBuffLabel.gameObject.active = false;
		
		// The coin buff takes priority: the drop buff is only checked when the coin buff is 1 or
		// less, so with both at 2 only the coin text appears.
		if( stageCoinBuff > 1 )
		{
			string str = GoeDataTableManager.Instance.GetText(2002076);
			stageBuffLabel.text = str.Replace("%d",stageCoinBuff.ToString());
			SwitchTimeCount = switchTime;
			StageBuffFlag = true;
		}
		else if( stageDropBuff > 1 )
		{
			stageBuffLabel.text = GoeDataTableManager.Instance.GetText(2002077);
			SwitchTimeCount = switchTime;
			StageBuffFlag = true;
		}
		else
		{
			stageBuffLabel.gameObject.active = false;
			waveLabel.gameObject.active = true;
			stageBuffLabel.text = string.Empty;
		}
	}
	
	public void UpdateAttributePanelTween( bool _state )
	{
		if( NorvaLixManager.Instance.IsAttributeBattle() )
		{
			AttributePanelTween.Play( _state );
		}
	}
		
	public void ShowToCenterPosition( bool flag )
	{
		// 表示
		base.ShowWindow( flag );

		// バトルポーズをかける時は中央に持ってくる
		if( flag )
		{
			if( NorvaLixManager.Instance.IsAttributeBattle() ) savepositionH = AttributeMissionPosition;
			else                                                 savepositionH = NormalMissionPosition;

			// The stored positions are zeroed along with the transform; ResetCenterPosition later
			// writes them back from savepositionH and savepositionV.
			battlePauseMenuRoot.transform.localPosition = Vector3.zero;
			battlePauseMenuRoot.positionH = Vector3.zero;
			battlePauseMenuRoot.positionV = Vector3.zero;
		}
		else
		{
			// Invoke looks the method up by name, so renaming ResetCenterPosition would quietly
			// stop the position from being restored.
			Invoke( "ResetCenterPosition", 0.5f );
		}
	}
	
	public void ResetCenterPosition()
	{
		battlePauseMenuRoot.positionH = savepositionH;
		battlePauseMenuRoot.positionV = savepositionV;
		
		// The current screen aspect decides which of the two restored positions is applied to the
		// transform.
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
			battlePauseMenuRoot.transform.localPosition = battlePauseMenuRoot.positionH;
		else
			battlePauseMenuRoot.transform.localPosition = battlePauseMenuRoot.positionV;
	}	
	
	public void SetContinueTimePosition()
	{
		// Restores the resting position right away, without the centring step that
		// ShowToCenterPosition performs.
		if( NorvaLixManager.Instance.IsAttributeBattle() ) savepositionH = AttributeMissionPosition;
		else                                                 savepositionH = NormalMissionPosition;
		ResetCenterPosition();
	}
}
