/*
 * Shows a stretching explanation balloon for an event buff. The text chosen by type is measured,
 * and its printed width sets the balloon and clip sizes. Three named iTween value tweens then
 * slide Root, widen BG and open LabelPanel's clip width. SetEventBuffExplanation opens or
 * retargets the balloon and DisableEventBuffExplanation closes it; each first stops the running
 * tweens and waits a frame. isAnime chooses between restarting from scratch and continuing from
 * current values, and isStart decides whether each completion callback snaps to the open or the
 * closed size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeEventBuffExplanation : MonoBehaviour
{
	public UILabel Explanation;
	public UISprite BG;
	public UIPanel LabelPanel;
	public GameObject Root;
	public GameObject ArrowRoot;

	private bool isStart = false;
	private bool isAnime = false;

	private Vector3 StartEffectPos;
	private float xPosOffset = 1.388889f;

	private float BGSize;
	private float PanelSize;

	/// <summary>
	/// Text IDs indexed by the type argument of SetExplanation, so type must lie in 0..9; type 0
	/// passes ID 0.
	/// </summary>
	private int[] ExplanationTextNO ={0,
		2002201,
		2002202,
		2002203,
		2002204,
		2002205,
		2002206,
		2002241,
		2002242,
		2002243};
	public float AET = 0.1f;

	public GoeWorldMapEventBuffIconBase Parent;

	/// <summary>
	/// Starts hidden, with BG at its closed 50 by 42 size and a clip width of 0.
	/// </summary>
	private void Awake ()
	{
		Root.SetActive (false);
		ArrowRoot.SetActive (false);

		Explanation.text = string.Empty;
		BG.transform.localScale = new Vector3 (50.0f, 42.0f, 1.0f);
		LabelPanel.clipRange = new Vector4 (0.0f, 0.0f, 0.0f, 42.0f);
	}

	public void SetEventBuffExplanation (Vector3 _pos, int type, bool _isCreate)
	{
		StartEffectPos = _pos;

		StopiTween ();

		StartCoroutine (StartSetEventBuffExplanation (_pos, type, _isCreate));
	}

	/// <summary>
	/// New tweens start only at the end of the frame in which the old ones with the same names were
	/// stopped.
	/// </summary>
	private IEnumerator StartSetEventBuffExplanation (Vector3 _pos, int type, bool _isCreate)
	{
		yield return new WaitForEndOfFrame ();

		if (isAnime) {
			SetEventBuffExplanationMidstream (_pos, type);
		} else {
			SetEventBuffExplanationBeginning (_pos, type, _isCreate);
		}
	}

	/// <summary>
	/// Opens from the closed state. With _isCreate false, Root jumps to the arrow position and
	/// slides to x 0, BG widens from 50 and the clip grows from 0.01. With _isCreate true, Root is
	/// not moved and BG and the clip grow from their current values. Example: _pos.x 250 gives
	/// pos.x = 250 / 1.388889 - 20 ≈ 160.
	/// </summary>
	private void SetEventBuffExplanationBeginning (Vector3 _pos, int type, bool _isCreate)
	{
		SetExplanation (type);
		Vector3 pos = Vector3.zero;
		pos.x = _pos.x / xPosOffset - 20.0f;

		if (!_isCreate) {
			Root.transform.localPosition = pos;
		}

		ArrowRoot.transform.localPosition = pos;

		if (!_isCreate) {
			SetLabelPanelClipRangeiTween (pos.x,
			
				0.0f,
				iTween.EaseType.easeOutSine,
				AET,
				"updatePosition",
				"compleatePosition");
		}

		if (!_isCreate) {
			SetLabelPanelClipRangeiTween (50.0f,
				BGSize,
				iTween.EaseType.easeOutSine,
				AET,
				"updateScale",
				"compleateScale"
			);
		} else {
			SetLabelPanelClipRangeiTween (this.BG.transform.localScale.x,
				BGSize,
				iTween.EaseType.easeOutSine,
				AET,
				"updateScale",
				"compleateScale"
			);
		}

		// Marks the balloon as opening, so every completion callback snaps to the open sizes.
		StartEffect (true, _isCreate);

		if (!_isCreate) {
			SetLabelPanelClipRangeiTween (0.01f,
				PanelSize,
				iTween.EaseType.easeOutSine,
				AET,
				"updateClipping",
				"compleateClipping");
		} else {
			SetLabelPanelClipRangeiTween (LabelPanel.clipRange.z,
				PanelSize,
				iTween.EaseType.easeOutSine,
				AET,
				"updateClipping",
				"compleateClipping");
		}
	}

	/// <summary>
	/// Retargets a balloon that is still animating. The arrow jumps to the new spot while Root, BG
	/// and the clip tween from their present values, so the balloon changes shape without
	/// collapsing first.
	/// </summary>
	private void SetEventBuffExplanationMidstream (Vector3 _pos, int type)
	{
		SetExplanation (type);

		ArrowRoot.transform.localPosition = new Vector3 (_pos.x / xPosOffset - 20.0f, 0.0f, 0.0f);

		SetLabelPanelClipRangeiTween (Root.transform.localPosition.x,

			0.0f,
			iTween.EaseType.easeOutSine,
			AET,
			"updatePosition",
			"compleatePosition");
		
		SetLabelPanelClipRangeiTween (
			this.BG.transform.localScale.x,
			BGSize,
			iTween.EaseType.easeOutSine,
			AET,
			"updateScale",
			"compleateScale"
		);

		StartEffect (true, false);
		SetLabelPanelClipRangeiTween (LabelPanel.clipRange.z,
			PanelSize,
			iTween.EaseType.easeInSine, 
			AET, 
				
			"updateClipping", 
			"compleateClipping");
	}

	public void DisableEventBuffExplanation ()
	{
		StopiTween ();
		StartCoroutine (WaitDisableEventBuffExplanation ());
	}

	/// <summary>
	/// Closes from wherever the open tweens stopped: Root returns to the last opening x, BG to
	/// width 50 and the clip to 0.01. StartEffect(false, ...) makes the completions snap to these
	/// closed values, and Root and ArrowRoot stay active afterwards.
	/// </summary>
	private IEnumerator WaitDisableEventBuffExplanation ()
	{
		yield return new WaitForEndOfFrame ();

		SetLabelPanelClipRangeiTween (Root.transform.localPosition.x,
			StartEffectPos.x / xPosOffset - 20.0f, 
			iTween.EaseType.easeOutSine,
			AET,
			"updatePosition",
			"compleatePosition");

		SetLabelPanelClipRangeiTween (BG.transform.localScale.x,
			50.0f, 
			iTween.EaseType.easeOutSine, 
			AET,
			"updateScale",
			"compleateScale");

		StartEffect (false, false);
		SetLabelPanelClipRangeiTween (LabelPanel.clipRange.z,
			0.01f, 
			iTween.EaseType.easeOutSine, 
			AET,
			"updateClipping",
			"compleateClipping");
	}

	private void StartEffect (bool _state, bool _isCreate)
	{
		Root.SetActive (true);

		ArrowRoot.SetActive (true);

		isStart = _state;

		isAnime = true;
	}

	/// <summary>
	/// Each tween is named after its update callback, so these three names cover every tween this
	/// component starts.
	/// </summary>
	private void StopiTween ()
	{
		iTween.StopByName (this.gameObject, "updatePosition");
		iTween.StopByName (this.gameObject, "updateScale");
		iTween.StopByName (this.gameObject, "updateClipping");
	}

	private void SetLabelPanelClipRangeiTween (float from,
	                                           float to, 
	                                           iTween.EaseType easeType, 
	                                           float time, 
	                                           string update, 
	                                           string compleate)
	{
		// iTween calls the onupdate and oncomplete methods on this object by name, so renaming any
		// update or compleate method stops that part of the animation.
		iTween.ValueTo (this.gameObject, iTween.Hash (
			"name", update,
			"from", from, 
			"to", to, 
			"delay", 0, 
			"time", time,
			"easetype", easeType,
			"onupdate", update, 
			"oncomplete", compleate));
	}

	/// <summary>
	/// Example: a printed width of 5 gives PanelSize = 20 * 5 + 20 = 120 and BGSize = 140.
	/// </summary>
	private void SetExplanation (int type)
	{
		Explanation.text = GoeDataTableManager.Instance.GetText (ExplanationTextNO [type]);
		float width = Explanation.font.CalculatePrintedSize (Explanation.text, false, UIFont.SymbolStyle.Uncolored).x;

		PanelSize = 20.0f * width + 20.0f;
		BGSize = PanelSize + 20.0f;
	}

	/// <summary>
	/// Only this callback clears isAnime, so later requests take the midstream path until a
	/// position tween finishes. When _isCreate skips the position tween, isAnime stays true.
	/// </summary>
	private void compleatePosition ()
	{
		if (Root != null) {
			if (isStart) {
				Root.transform.localPosition = Vector3.zero;
			} else {
				Root.transform.localPosition = new Vector3 (
					StartEffectPos.x / xPosOffset - 20.0f, 0.0f, 0.0f);
			}
			isAnime = false;
		}
	}

	private void updatePosition (float value)
	{
		if (Root != null) {
			Root.transform.localPosition = new Vector3 (value, 0.0f, 0.0f);
		}
	}

	private void compleateScale ()
	{
		if (BG != null) {
			if (isStart) {
				BG.transform.localScale = new Vector3 (BGSize, 42.0f, 1.0f);
			} else {
				BG.transform.localScale = new Vector3 (50.0f, 42.0f, 1.0f);
			}
		}
	}

	private void updateScale (float value)
	{
		if (BG != null) {
			BG.transform.localScale = new Vector3 (value, 42.0f, 1.0f);
		}
	}

	private void compleateClipping ()
	{
		if (LabelPanel != null) {
			if (isStart) {
				LabelPanel.clipRange = new Vector4 (0.0f, 0.0f, PanelSize, 42.0f);
			} else {
				LabelPanel.clipRange = new Vector4 (0.0f, 0.0f, 0.01f, 42.0f);
			}
		}
	}

	private void updateClipping (float value)
	{
		if (LabelPanel != null) {
			LabelPanel.clipRange = new Vector4 (0.0f, 0.0f, value, 42.0f);
		}
	}
}
