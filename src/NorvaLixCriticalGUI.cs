/*
 * Drives a pooled critical-hit marker for NorvaLixDamageManagerGUI. Init stores the parent and
 * world position, restarts every tween, sets the sprite's depth and white colour, and schedules
 * the object's return to the pool after destroyTime. On despawn or destruction it calls the
 * parent's DelCritical with itself.
 */
using UnityEngine;

public class NorvaLixCriticalGUI : MonoBehaviour {
    
    NorvaLixDamageManagerGUI parentManager = null;
    public Vector3 dispWorldPos = new Vector3();
    public UISprite criticalSprite = null;
    public UITweener[] uiTweens = null;
    public Transform myTransform = null;
    public GameObject myGameObject = null;
    
    public float destroyTime = 0.5f;
    
    void OnDestroy(){
        if(parentManager){
            parentManager.DelCritical(this);
        }
    }
    
    /// <summary>
    /// A pool despawn does not destroy the object, so this unregistration is needed in addition to
    /// OnDestroy.
    /// </summary>
    void OnObjectDespawn(int id){
        if(parentManager){
            parentManager.DelCritical(this);
        }
    }
    
    public void Init(NorvaLixDamageManagerGUI parent, Vector3 wpos, int depth){
        parentManager = parent;
        dispWorldPos = wpos;
        
        if(uiTweens != null){
            for (int i = 0; i < uiTweens.Length; ++i)
            {
                UITweener iTween = uiTweens[i];
                if (iTween){
                    // Resetting before Play restarts a reused tween from its beginning, not from
                    // where the last use stopped.
                    iTween.Reset();
                    iTween.Play();
                }
            }
        }
        
        if(criticalSprite){
            criticalSprite.depth = depth;
            criticalSprite.color = Color.white;
        }
        
        BriterenObjectPoolManager.Instance.Despawn(myGameObject, destroyTime);
    }
    
    public void Show(bool sw){
        // Skips SetActive when the object is already in the requested state.
        if(myGameObject.activeSelf == sw)
            return;
        myGameObject.SetActive(sw);
    }
}
