/*
 * Helpers for derived effects: StartSkill runs a named skill on a given manager and StopSkill
 * removes it through the pool singleton; empty names or a null manager are ignored.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// カジノ演出は基本的に、演出用のプレハブがsceneにアタッチされ、それをGoEventSkill("~~")のスキルバスに登録して呼び出し、アニメーションしたりパーティクルを呼んだりすることが多いため、その呼び出し、停止の処理を共通化しとく
/// </summary>
public class GoeCasinoAnimBase : MonoBehaviour {

  protected void StartSkill( BriterenSkillManager2 _skillManager, string _skillName ) {

    if( _skillManager != null && string.IsNullOrEmpty( _skillName ) == false ) {

      _skillManager.ExecParallelAssetSkill( _skillName );
    }
  }


  protected void StopSkill( string _skillName, bool _instant ) {

    if( string.IsNullOrEmpty( _skillName ) == false ) {

      // Removal takes a list, so the one name is wrapped.
      List<string> lstStopSkillName = new List<string>();
      lstStopSkillName.Add( _skillName );
      GoeSkillPoolManager.Instance.RemoveSkillsByName( lstStopSkillName, _instant );
    }
  }
}
