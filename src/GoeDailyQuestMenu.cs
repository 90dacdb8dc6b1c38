/*
 * Holds only inspector-assigned labels, a slider, an icon root and two button objects.
 */
using UnityEngine;

using P31RestKit;

public class GoeDailyQuestMenu : MonoBehaviour {

	public UILabel QuestText;
	public UILabel AwardText;
	public UILabel StatusLabel;
	public UISlider Slider;
	public Transform IconRoot;
	public GameObject GotoStageButton;
	public GameObject GetAwardButton;
}
