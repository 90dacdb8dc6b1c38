/*
 * Holds the sprite reference for one info menu icon.
 */
using UnityEngine;

public class GoeInfoMenuIcon : MonoBehaviour
{
	public UISprite Icon;
}
