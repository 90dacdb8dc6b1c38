/*
 * Holds a main and a sub icon and label for the inspector to fill in; it has no behaviour of its
 * own.
 */
using UnityEngine;

public class GoePrincessParam : MonoBehaviour 
{
	public UISprite	MainIcon;
	public UISprite SubIcon;
	public UILabel	MainLabel;
	public UILabel	SubLabel;
}
