/*
 * Shows the limited-stage usage popup, whose two labels hold the used time and the penalty time
 * from GoeUserStatusManager; the enable and disable methods switch the object, its panels and its
 * colliders together.
 */
using UnityEngine;

public class GoeLimitStageUsedPopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;

	public UIPanel[] Panel;

	public BoxCollider[] bCollider;

	public TweenPosition tPosition;

	public UILabel Label03;

	public UILabel Label05;

	private void Awake()
	{
		this.DisabledLimitStageUsedPopUp();
	}

	public void EnabledLimitStageUsedPopUp()
	{
		base.gameObject.SetActiveRecursively(true);
		for (int i = 0; i < this.Panel.Length; i++)
		{
			this.Panel[i].enabled = true;
		}
		for (int j = 0; j < this.bCollider.Length; j++)
		{
			this.bCollider[j].enabled = true;
		}
	}

	public void DisabledLimitStageUsedPopUp()
	{
		for (int i = 0; i < this.Panel.Length; i++)
		{
			this.Panel[i].enabled = false;
		}
		for (int j = 0; j < this.bCollider.Length; j++)
		{
			this.bCollider[j].enabled = false;
		}
		base.gameObject.SetActiveRecursively(false);
	}

	public void UpdateLimitStageUsedPopUp()
	{
		// Each label is the number followed by a data-table text, and the tween then plays the
		// popup in.
		this.Label03.text = GoeUserStatusManager.Instance.GetLimitStageUsedTime().ToString() + GoeDataTableManager.Instance.GetText(2002109);
		this.Label05.text = GoeUserStatusManager.Instance.GetLimitSTagePenaltyTime().ToString() + GoeDataTableManager.Instance.GetText(2002111);
		this.tPosition.Play(true);
	}
}
