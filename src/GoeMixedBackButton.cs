using UnityEngine;
using System.Collections;

/// <summary>
/// The device back button on the mix screen: it closes whatever is on top (a dialog, the route
/// window, the equip check), else leaves the check panel or the screen, as the back button on the
/// screen would. Screen states that are moving (tweens, help) take no back.
/// </summary>
public class GoeMixedBackButton : MonoBehaviour
{
	/// <summary>
	/// What is open on top of the screen.
	/// </summary>
	public enum State
	{
		NONE,
		MIXED_CHECK_DIALOG,
		MIXED_CHECK_DAISEIKOU_KOUKA_DIALOG,
		MIXED_EXEC_EQUIP_CHECK,
		MiXED_CHECK_ROUTE_WINDOW,
	}

	public GoeMixedScene goeMixedScene;
	public GoeMixedDialog goeMixedDialog;

	[HideInInspector]
	public State state = State.NONE;

	/// <summary>
	/// Set while a close animation plays: back is ignored.
	/// </summary>
	[HideInInspector]
	public bool WaitInputBackButtonEvent = false;

	private GoeMixedScene.MixedDispState dispState = GoeMixedScene.MixedDispState.NONE;

	/// <summary>
	/// The screen's state; back_state says the state is a settled one that takes back.
	/// </summary>
	public void setMixedDispBackState(bool changed, GoeMixedScene.MixedDispState _dispState, bool back_state)
	{
		if (!changed) return;

		dispState = back_state ? _dispState : GoeMixedScene.MixedDispState.NONE;
	}

	public void setState(State _state)
	{
		state = _state;
	}

	public IEnumerator WaitInputBackButtonEventFunc(float time)
	{
		WaitInputBackButtonEvent = true;
		yield return new WaitForSeconds(time);
		WaitInputBackButtonEvent = false;
	}

	public void InputBackButtonEvent()
	{
		if (WaitInputBackButtonEvent) return;
		if (goeMixedScene == null || goeMixedScene.isSceneMove() || goeMixedScene.WaitTapAction) return;
		if (GoePopUpManager.Instance.CheckDrawPopUp()) return;

		GoeMixedCheck check = goeMixedScene.goeMixedCheck;
		switch (state)
		{
		case State.MIXED_CHECK_DIALOG:
		case State.MIXED_CHECK_DAISEIKOU_KOUKA_DIALOG:
			if (goeMixedDialog != null) goeMixedDialog.TapCancel();
			return;
		case State.MIXED_EXEC_EQUIP_CHECK:
			if (check != null && check.EquipDialog != null) check.EquipDialog.TapCancelButton();
			return;
		case State.MiXED_CHECK_ROUTE_WINDOW:
			if (check != null && check.MaterialSetDialog != null) check.MaterialSetDialog.TapOKButton();
			return;
		}

		switch (dispState)
		{
		case GoeMixedScene.MixedDispState.MIXED_RECIPE_LIST:
		case GoeMixedScene.MixedDispState.MIXED_RECIPE_LIST_HELP_CLOSE:
		case GoeMixedScene.MixedDispState.MIXED_RECIPE_LIST_BUTTON_CLOSE:
		case GoeMixedScene.MixedDispState.MIXED_CHECK_END_TWEEN_FINISH:
			goeMixedScene.TapBackTopButton();
			break;
		case GoeMixedScene.MixedDispState.MIXED_CHECK_START_TWEEN_FINISH:
		case GoeMixedScene.MixedDispState.MiXED_CHECK_HELP_CLOSE:
		case GoeMixedScene.MixedDispState.MiXED_CHECK_ROUTE_WINDOW_FINISH:
		case GoeMixedScene.MixedDispState.MIXED_CHECK_DAISEIKOU_CANCEL_FINISH:
			goeMixedScene.TapBackTopButton2();
			break;
		}
	}
}
