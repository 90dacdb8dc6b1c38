/*
 * Holds one level indicator's scale object, two coloured labels and its mission star sprites.
 */
using UnityEngine;

public class GoeUnderLevel : MonoBehaviour {
    public GameObject Scale;
    public UILabel Level;
    public UILabel Number;
    public UISprite[] Star;
}
