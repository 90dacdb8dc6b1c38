/*
 * Animates a characteristic detail popup open and closed. Three iTween value tweens drive the
 * background's y scale, the label panel's clip center y and its clip height. The update and
 * complete callbacks write into NowPanelPos and NowPanelSize, and Update copies those into
 * clipRange every frame. AET sets the tween time, and the owning icon also uses it to time the
 * popup's destruction.
 */
using System.Collections;
using UnityEngine;

public class BriterenCharacteristicInfoText : MonoBehaviour
{
	public UILabel Text;

	public Transform BG;

	public UIPanel LabelPanel;

	private float NowPanelSize;

	private float NowPanelPos;

	/// <summary>
	/// Collapsed defaults: the background is 30 high, and the clip range is centered at y 16 with
	/// height 18 and width 290.
	/// </summary>
	private Vector3 BGDefaultSize = new Vector3(290f, 30f, 1f);

	private Vector4 PanelDefaultSize = new Vector4(0f, 16f, 290f, 18f);

	/// <summary>
	/// Expanded targets: clip height 90, clip center y 52 and background height 100.
	/// </summary>
	private float PanelSize = 90f;

	private float PanelPos = 52f;

	private float BGSize = 100f;

	private bool isStart;

	public float AET = 0.1f;

	private void Awake()
	{
		this.Text.text = string.Empty;
		this.BG.transform.localScale = this.BGDefaultSize;
		this.LabelPanel.clipRange = this.PanelDefaultSize;
	}

	public void StartCharacteristicInfoTextUpdate(int _id, bool _isCreate)
	{
		this.Text.text = GoeDataTableManager.Instance.GetText(_id);
		// Running tweens are stopped first, so that a collapse replaces an expand still in
		// progress instead of competing with it.
		this.StopiTween();
		base.StartCoroutine(this.StartSetCharacteristicInfoText(_isCreate));
	}

	private IEnumerator StartSetCharacteristicInfoText(bool _isCreate)
	{
		yield return new WaitForEndOfFrame();
		this.SetCharacteristicInfoTextBeginning(_isCreate);
		yield break;
	}

	/// <summary>
	/// With _isCreate false the popup expands from the defaults to the large values; with true it
	/// collapses from its current values back to the defaults.
	/// </summary>
	private void SetCharacteristicInfoTextBeginning(bool _isCreate)
	{
		if (!_isCreate)
		{
			// Expanding always starts the background from its default height of 30, not from its
			// current scale.
			this.SetLabelPanelClipRangeiTween(this.BGDefaultSize.y, this.BGSize, iTween.EaseType.easeOutSine, this.AET, "updateScale", "compleateScale");
		}
		else
		{
			this.SetLabelPanelClipRangeiTween(this.BG.transform.localScale.y, this.BGDefaultSize.y, iTween.EaseType.easeOutSine, this.AET, "updateScale", "compleateScale");
		}
		// isStart tells the complete callbacks which end value to snap to.
		if (!_isCreate)
		{
			this.isStart = true;
		}
		else
		{
			this.isStart = false;
		}
		// Seeded from the current clip so Update does not jump before the first tween update
		// arrives.
		this.NowPanelPos = this.LabelPanel.clipRange.y;
		if (!_isCreate)
		{
			this.SetLabelPanelClipRangeiTween(this.LabelPanel.clipRange.y, this.PanelPos, iTween.EaseType.easeOutSine, this.AET, "updatePosition", "compleatePosition");
		}
		else
		{
			this.SetLabelPanelClipRangeiTween(this.LabelPanel.clipRange.y, this.PanelDefaultSize.y, iTween.EaseType.easeOutSine, this.AET, "updatePosition", "compleatePosition");
		}
		this.NowPanelSize = this.LabelPanel.clipRange.w;
		if (!_isCreate)
		{
			this.SetLabelPanelClipRangeiTween(this.LabelPanel.clipRange.w, this.PanelSize, iTween.EaseType.easeOutSine, this.AET, "updateClipping", "compleateClipping");
		}
		else
		{
			this.SetLabelPanelClipRangeiTween(this.LabelPanel.clipRange.w, this.PanelDefaultSize.w, iTween.EaseType.easeOutSine, this.AET, "updateClipping", "compleateClipping");
		}
	}

	public void StopiTween()
	{
		iTween.StopByName(base.gameObject, "updateScale");
		iTween.StopByName(base.gameObject, "updateClipping");
		iTween.StopByName(base.gameObject, "updatePosition");
	}

	/// <summary>
	/// The tween name equals the onupdate method name, which lets StopiTween stop each tween by
	/// that name. iTween sends the interpolated float to the named method on this GameObject.
	/// </summary>
	private void SetLabelPanelClipRangeiTween(float from, float to, iTween.EaseType easeType, float time, string update, string compleate)
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"name",
			update,
			"from",
			from,
			"to",
			to,
			"delay",
			0,
			"time",
			time,
			"easetype",
			easeType,
			"onupdate",
			update,
			"oncomplete",
			compleate
		}));
	}

	private void compleateScale()
	{
		if (this.BG != null)
		{
			if (this.isStart)
			{
				this.BG.transform.localScale = new Vector3(this.BGDefaultSize.x, this.BGSize, 1f);
			}
			else
			{
				this.BG.transform.localScale = new Vector3(this.BGDefaultSize.x, this.BGDefaultSize.y, 1f);
			}
		}
	}

	private void updateScale(float value)
	{
		if (this.BG != null)
		{
			this.BG.transform.localScale = new Vector3(this.BGDefaultSize.x, value, 1f);
		}
	}

	private void compleateClipping()
	{
		if (this.isStart)
		{
			this.NowPanelSize = this.PanelSize;
		}
		else
		{
			this.NowPanelSize = this.PanelDefaultSize.w;
		}
	}

	private void updateClipping(float value)
	{
		this.NowPanelSize = value;
	}

	private void compleatePosition()
	{
		if (this.isStart)
		{
			this.NowPanelPos = this.PanelPos;
		}
		else
		{
			this.NowPanelPos = this.PanelDefaultSize.y;
		}
	}

	private void updatePosition(float value)
	{
		this.NowPanelPos = value;
	}

	private void Update()
	{
		if (this.LabelPanel != null)
		{
			// Width and x stay fixed at their defaults; only the center y and the height animate.
			this.LabelPanel.clipRange = new Vector4(this.PanelDefaultSize.x, this.NowPanelPos, this.PanelDefaultSize.z, this.NowPanelSize);
		}
	}
}
