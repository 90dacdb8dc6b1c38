/*
 * Holds the label that a bonus row's generated text is written into.
 */
using UnityEngine;

public class GoePowerLabel : MonoBehaviour {
    public UILabel PowerLabel;
}
