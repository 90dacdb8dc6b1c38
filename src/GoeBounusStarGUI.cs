/*
 * Switches every assigned star sprite between two atlas sprite names. SwitchOn applies
 * changeSpriteName and SwitchOff applies eraseSpriteName, skipping a null array and any entry that
 * is null or destroyed.
 */
using UnityEngine;

public class GoeBounusStarGUI : MonoBehaviour {
    public UISprite[] starSprite;

    public string changeSpriteName = "ic_start02_b";
    public string eraseSpriteName = "ic_start02_a";

    public void SwitchOn () {
        if ( starSprite != null ) {
            foreach ( UISprite starSp in starSprite ) {
                if ( starSp ) {
                    starSp.spriteName = changeSpriteName;
                }
            }
        }
    }

    public void SwitchOff () {
        if ( starSprite != null ) {
            foreach ( UISprite starSp in starSprite ) {
                if ( starSp ) {
                    starSp.spriteName = eraseSpriteName;
                }
            }
        }
    }
}
