/*
 * Holds the label and sprite references for an achievement popup; it has no behaviour.
 */
using UnityEngine;

public class GoeInfoPopUpAchivement : MonoBehaviour
{
	public UILabel Message;
	public UILabel QuestText;
	public UISprite QuestIcon;
}
