/*
 * Shows a bonus multiplier as "×N", sizes its backing sprite to the digit count, and shifts the
 * centre transform left by half that width to keep it aligned.
 */
using UnityEngine;

public class BriterenBounusScoreGUI : MonoBehaviour
{
	public void SetNumber(int number)
	{
		string numberText = string.Empty + number;
		this.numberLabel.text = "×" + numberText;
		// Width is estimated per digit: 25 at fontSize 12 gives 40 + 24 = 64.
		float textWidth = numberText.Length * this.fontSize;
		float width = 40f + textWidth;
		Vector3 localScale = this.backSprite.transform.localScale;
		localScale.x = width;
		this.backSprite.transform.localScale = localScale;
		this.centerTransform.localPosition = new Vector3(-width / 2f * this.centerTransform.localScale.x, 0f, 0f);
	}

	private void Awake()
	{
	}

	public UISlicedSprite backSprite;

	public UISprite iconSprite;

	public UILabel numberLabel;

	public Transform centerTransform;

	public float fontSize = 12f;
}
