/*
 * Extends the avatar body with look-at control, serialized costume animation data and cached
 * particle managers. editorSetup adds the node direction and particle manager arrays to the base
 * caches. The look-at methods forward to matching GoeAvatarNodeDirection components. Particle stop
 * requests run the base child search and then fade out or force-destroy the cached managers,
 * clearing the array afterwards.
 */
using System;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/GoeAvatarBodyEx")]
public class GoeAvatarBodyEx : GoeAvatarBody {

  /// <summary>
  /// One timed step of a costume animation, aimed at a renderer by index with a target colour and
  /// duration.
  /// </summary>
  [Serializable]
  public class CostumeAnimeStep{
    public float startTime;
    bool isBody;
    public int rendererIndex;
    public int sortingOrder;
    public BriterenAvatarRequest.CostumeAnimationTarget animationTarget;
    public BriterenAvatarRequest.CostumeAnimationType colorAnimationType;
    public float animationTime;
    public Color targetColor = Color.white;
  }
  [Serializable]
  public class CostumeInfo{
    public string costumeName;
    public CostumeAnimeStep[] animationSteps;
  }
  //-----------------------------------------------------------
  public GoeAvatarNodeDirection[] myNodeDirections;
  public BriterenParticleManager[] myParticleManagers;
  public CostumeInfo[] costumeInfos;
  public string initCostumeName;
  
  //-----------------------------------------------------------
  //UnityEditorから呼び出す
  protected override void editorSetup() {
    base.editorSetup();
    myNodeDirections = GetComponentsInChildren<GoeAvatarNodeDirection>();
    myParticleManagers = GetComponentsInChildren<BriterenParticleManager>();
  }

  /// <summary>
  /// Fades out any managers still cached at destruction; after an earlier stop or fade-out the
  /// array is null and nothing happens.
  /// </summary>
  void OnDestroy()
  {
    StopOrOffParticle(true);
  }

  public void SetLookAtTarget(Vector3 tpos,int directionId=0) {
    if (myNodeDirections != null) {
      for (int i = 0; i < myNodeDirections.Length;++i ) {
        // A directionId of 0 selects every node direction, and any other value selects only those
        // with that id; ResetLookAt and SetManualLookAt use the same rule.
        if (directionId == 0 || myNodeDirections[i].directionId == directionId) {
          myNodeDirections[i].SetTarget(tpos);
        }
      }
    }
  }

  public void ResetLookAt(int directionId = 0) {
    if (myNodeDirections != null) {
      for (int i = 0; i < myNodeDirections.Length; ++i) {
        if (directionId == 0 || myNodeDirections[i].directionId == directionId) {
          myNodeDirections[i].ResetTarget();
        }
      }
    }
  }

  public void SetManualLookAt(bool sw,int directionId = 0) {
    if (myNodeDirections != null) {
      for (int i = 0; i < myNodeDirections.Length; ++i) {
        if (directionId == 0 || myNodeDirections[i].directionId == directionId) {
          myNodeDirections[i].SetManualUpdate(sw);
        }
      }
    }
  }

  /// <summary>
  /// Returns the first entry whose name matches exactly, or null if none matches or the array is
  /// unset.
  /// </summary>
  public CostumeInfo GetCostumeInfo(string costumeName){
    if(costumeInfos !=null){
      for(int i = 0; i < costumeInfos.Length;i++){
        CostumeInfo info = costumeInfos[i];
        if(info!=null && info.costumeName == costumeName) return info;
      }
    }
    return null;
  }

  //-----------------------------------------------------------
  override public void StopBodyParticle() {
    base.StopBodyParticle();
    // Passing false force-destroys the managers, whereas EmissonOffBodyParticle and OnDestroy let
    // them fade.
    StopOrOffParticle(false);
  }
  
  override public void EmissonOffBodyParticle() {
    base.EmissonOffBodyParticle();
    StopOrOffParticle(true);
  }
  
  private void StopOrOffParticle(bool fadeOut){
    
    if (myParticleManagers != null) {
      for (int i = 0; i < myParticleManagers.Length; ++i) {
          BriterenParticleManager manager = myParticleManagers[i];
          if (manager) {
            if (fadeOut) {
              manager.RunFadeOut();
            }else{
              manager.ForceDestroyParticle();
            }
          }
      }
      // Once cleared, the managers are no longer tracked, so each manager is stopped or faded at
      // most once.
      myParticleManagers = null;
    }
  }
}
