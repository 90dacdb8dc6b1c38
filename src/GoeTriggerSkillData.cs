/*
 * Serializable settings that, when TriggerSkill is called, look up each listed name in the skill
 * pool singleton, take that skill manager's battle controller, and fire the configured event skill
 * on it. Names that are empty or resolve to no manager or controller are skipped, so one bad entry
 * doesn't stop the rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GoeTriggerSkillData {

  enum TargetControllerType {
    None,
    BattleController,
  }


  enum TargetSkillType {
    None,
    EventSkill,
  }


  // コントローラータイプ
  [SerializeField]
  TargetControllerType m_TargetControllerType;

  // スキルタイプ
  [SerializeField]
  TargetSkillType m_TargetSkillType;

  // コントローラーTag
  [SerializeField]
  List<string> m_TargetObjectNames = new List<string>();

  // スキル番号
  [SerializeField]
  int m_TargetSkillIndex;

  // メインスキルかどうか
  [SerializeField]
  bool m_IsTargetSkillMain = true;


  /// <summary>
  /// スキルを起動
  /// </summary>
  public void TriggerSkill() {
  
    if( m_TargetObjectNames != null && m_TargetObjectNames.Count > 0 ) {
  
      for( int i = 0; i < m_TargetObjectNames.Count; i++ ) {
  
        // Checking.
        if( string.IsNullOrEmpty( m_TargetObjectNames[i] ) == true ) {
          continue;
        }

        // Getting.
        NorvaLixController2 sendEventController = GetBattleController( m_TargetObjectNames[i] );
        if( sendEventController == null ) {
          continue;
        }

        // Playing.
        switch( m_TargetSkillType ) {
        // Only EventSkill fires anything; with None the loop still resolves controllers but calls
        // nothing.
        case TargetSkillType.EventSkill:

          // EventSkill
          sendEventController.GoEventSkill( m_TargetSkillIndex, m_IsTargetSkillMain, false );
          break;
        }
      }
    }
  }


  /// <summary>
  /// 名前からスキルマネージャーを探し、そのバトルコントローラーを返す
  /// </summary>
  NorvaLixController2 GetBattleController( string name ) {

    if( GoeSkillPoolManager.Instance != null ) {

      BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(name);

      if( skillManager != null ) {
        return skillManager.myBattleController;
      }
    }

    return null;
  }
}
