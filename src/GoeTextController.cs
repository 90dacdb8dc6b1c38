using UnityEngine;

/// <summary>
/// A label whose text is the master text TextID, set at start and again on UpdateText (after the
/// id or the language changed).
/// </summary>
public class GoeTextController : MonoBehaviour
{
	public int TextID = 0;
	public UILabel label;

	void Awake()
	{
		if (label == null) label = GetComponent<UILabel>();
	}

	void Start()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		if (label == null || TextID == 0) return;

		label.text = GoeDataTableManager.Instance.GetText(TextID);
	}
}
