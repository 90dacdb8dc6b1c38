/*
 * Shows a weak-point marker, made of sprites and a localized label, that follows a target
 * transform. SetTarget stores the target and its id. Restart waits an optional delay, then shows
 * the marker, replays the scale tween and hides it after the given time. LateUpdate copies the
 * target's world position while the marker is visible and hides the marker once the target is
 * missing or inactive.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixWeakPointGUI : MonoBehaviour {

    public UISprite[]		weakSprites;
    public UILabel			weakLabel;

    public TweenScale		sclTween;

    public Transform		linkNode;
    int						linkId;

    public Transform		myTransform;
    public GameObject		myGameObject;

    public int				textID = 4000112;
	
	void Awake () {
	}
	
    void LateUpdate () {

        // 非表示は処理しない
        if ( weakSprites [ 0 ].enabled == false ) return;

        // だれかを追従しているとき
        if ( linkNode && linkNode.gameObject.activeSelf ) {

            // このノードの位置に移動
            myTransform.localPosition = linkNode.position;
        } else {

            SetDisp(false);
        }
    }

    public void Init () {
        
        if ( weakLabel ) {
            weakLabel.text = GoeDataTableManager.Instance.GetText( textID );
        }

        SetDisp(false);
    }

    public void SetTarget ( int id , Transform target ) {
        linkNode = target;
        linkId = id;
    }

    // 指定秒数表示
    public void Restart ( float disptime , float delaytime ){
        // Cancels any pending show so that repeated calls restart the timing. Without sclTween,
        // the marker is only hidden and never shown.
        StopAllCoroutines();
        if ( sclTween ) {
            SetDisp(false);
            StartCoroutine( startShow( disptime , delaytime ));
        }
    }

    public void Hide() {
        StopAllCoroutines();
        SetDisp(false);
    }

    public int GetLinkID() {
        return linkId;
    }

    IEnumerator startShow( float disptime , float delaytime ) {
        if ( delaytime  > 0.001f ) {
            yield return new WaitForSeconds( delaytime );
        }

        SetDisp(true);
        // Reset rewinds the tween so the scale animation replays from its start on each show.
        sclTween.Reset();
        sclTween.enabled = true;

        
        yield return new WaitForSeconds( disptime );
        SetDisp(false);
        yield break;
    }

    void SetDisp( bool sw ) {
        if ( weakSprites != null ) { // スプライト管理
            foreach( UISprite weakSprite in weakSprites){
                if ( weakSprite &&
                    weakSprite.enabled != sw )
                {
                    weakSprite.enabled = sw;
                }
            }
        }

        if ( weakLabel && weakLabel.enabled != sw ) { // ラベル管理
            weakLabel.enabled = sw;
        }
    }
}
