/*
 * Shows a looping finger hint that tracks a world object on screen. StartAnimation stores the
 * type, target, offset and direction, then starts a coroutine by name. LateUpdate turns the
 * target's position into an anchor offset each frame. The coroutines drive the first sprite
 * through the parallel arrays, and StopAnimation clears the target so tracking ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixTutorialGUI : MonoBehaviour
{
    public enum TutorialAnime {
        None = 0,
        Pull,
        Tap,
    }

    /// <summary>
    /// These index animeTypeSpriteName, animeTypeOffsetPos and animeTypeSize, so each array needs
    /// at least four entries.
    /// </summary>
    private const int GUI_YUBI_HIKI = 0;
    private const int GUI_YUBI_HANASHI = 1;
    private const int GUI_YUBI_TAP1 = 2;
    private const int GUI_YUBI_TAP2 = 3;

    public UISprite[] partsGUI;			// 使用するスプライト

    public UIAnchor anchor = null;							// 追従先

    Transform anchorTarget;									// 追従ゲームオブジェクト
    public Vector3 anchorOffset;							// 追従オフセット

    TutorialAnime animeType = TutorialAnime.None;
    public string[] animeTypeSpriteName;
    public Vector3[] animeTypeOffsetPos;
    public Vector3[] animeTypeSize;

    Vector3 animeVector;

    public Transform moveTransform;

    void Awake()
    {
        // 初期状態のスプライト非表示
        if ( partsGUI != null ) {
            for ( int i = 0; i < partsGUI.Length ; i ++ ) {
                partsGUI [ i ].gameObject.SetActive(false);
            }
        }
    }

    void LateUpdate()
    {
        // 追従対象のワールド座標からビューポート座標への変換
        if ( anchorTarget ) {
            Vector3 anchorPos;

            anchorPos = NorvaLixManager.Instance.GetCameraScr().GetCamera().WorldToViewportPoint(anchorTarget.position);
            // Viewport coordinates run from 0 to 1, so subtracting 0.5 centres them: a target in
            // the middle of the screen gives (0, 0), and one at the right edge gives x = 0.5.
            anchorPos -= new Vector3(0.5f, 0.5f, 0);

            // Only the y offset is scaled. A manual height of 1228 gives a scale of 0.5 and halves
            // anchorOffset.y, while anchorOffset.x is added unscaled.
            float scal = 614 / (float)(GoeSceneManager.Instance.uiRoot.manualHeight);

            anchorPos.x += anchorOffset.x;
            anchorPos.y += (anchorOffset.y * scal);

            anchor.relativeOffset = anchorPos;
        } else {
        }
    }

    public void StartAnimation( TutorialAnime atype , Transform t , Vector3 offset , Vector3 vec) {

        animeType = atype;
        animeVector = vec;

        anchorTarget = t;
        anchorOffset = offset;
        anchor.relativeOffset = Vector2.zero;

        gameObject.SetActive(true);
        moveTransform.gameObject.SetActive( true );

        if ( atype == TutorialAnime.Pull ) {
            // The coroutines are started by name so that StopAnimation can stop them by name, and
            // TutorialAnime.None starts neither of them.
            StartCoroutine( "startPullAnimation" );
        } else if ( atype == TutorialAnime.Tap ) {
            StartCoroutine( "startTapAnimation" );
        }
    }

    public void StopAnimation() {
        iTween.Stop( moveTransform.gameObject );
        StopCoroutine( "startPullAnimation" );
        StopCoroutine( "startTapAnimation" );
        gameObject.SetActive(false);
        moveTransform.localPosition = Vector3.zero;
        moveTransform.localScale = Vector3.one;

        anchor.relativeOffset = Vector3.zero;
        anchorTarget = null;
    }

    void dispSprite( int no , bool sw ) {
        GameObject gm = partsGUI[no].gameObject;
        if ( gm.activeSelf != sw ) gm.SetActive( sw );
    }
    void enableSprite( int no , bool sw ) {
        partsGUI[no].enabled = sw;
    }
    void changeSprite( int no , string sname ) {
        partsGUI[no].spriteName = sname;
    }
    void changeSprite( int no , string sname , Vector3 size ) {
        partsGUI[no].spriteName = sname;
        partsGUI[no].transform.localScale = size;
    }
    void changeSprite( int index ) {
        partsGUI[0].spriteName = animeTypeSpriteName[index];
        Transform t = partsGUI [ 0 ].transform;
        t.localScale = animeTypeSize [ index ];
        t.localPosition = animeTypeOffsetPos [ index ];
    }

    IEnumerator startPullAnimation(){
        dispSprite( 0 , true );
        // The sprite object is active but its renderer is off for the first 0.7 seconds, so the
        // hint appears only after that delay.
        enableSprite( 0 , false );

        moveTransform.localScale = Vector3.one;

        yield return new WaitForSeconds( 0.7f );
        enableSprite( 0 , true );

        Vector3 v = animeVector;
        // The vector gives only the direction. It is normalised and then scaled to 116 local
        // units, so (3, 4, 0) becomes (69.6, 92.8, 0), while a zero vector stays zero.
        v.Normalize();
        v *= 116;

        // Each pass lasts two seconds: the finger returns to the origin, the pull sprite makes a
        // 0.7-second eased move, and then the release sprite shows for one second.
        while ( true ) {

            moveTransform.localPosition = Vector3.zero;

            changeSprite( GUI_YUBI_HIKI );

            // 移動開始
            iTween.MoveTo( moveTransform.gameObject , iTween.Hash( "position" , v , "time" , 0.7f , "easeType" , "easeOutQuad" , "islocal" , true ) );

            yield return new WaitForSeconds( 1f );	// 移動終了のディレイ

            // 指の画像を戻す
            changeSprite( GUI_YUBI_HANASHI );

            yield return new WaitForSeconds( 1.0f );
        }
    }
    IEnumerator startTapAnimation(){
        dispSprite( 0 , true );
        enableSprite( 0, true );
        // The tap hint stays fixed at anchorOffset and swaps between the two tap sprites every 0.4
        // seconds.
        moveTransform.localPosition = anchorOffset;
        moveTransform.localScale = Vector3.one;
        while ( true ) {
            changeSprite( GUI_YUBI_TAP1 );
            yield return new WaitForSeconds( 0.4f );	// 移動終了のディレイ
            // 指の画像を戻す
            changeSprite( GUI_YUBI_TAP2 );
            yield return new WaitForSeconds( 0.4f );
        }
    }
}
