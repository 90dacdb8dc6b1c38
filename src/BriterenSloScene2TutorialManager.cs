using UnityEngine;

/// <summary>
/// The gacha screen's part of the start tutorial: while the first draw (TutorialsType2.SlotRun) is
/// not done, only the tutorial's buttons answer and the arrow points at the draw button (step 0);
/// after the draw it points at the back button that leads on to the equipment tutorial (step 1).
/// TutorialStep is -1 when no tutorial runs.
/// </summary>
public class BriterenSloScene2TutorialManager : MonoBehaviour
{
	public GoeSlotScene2 SlotScene;

	public GoeTutorialsArrow Arrow;

	/// <summary>
	/// Colliders of the tutorial's own buttons; the scene turns them with its other buttons.
	/// </summary>
	public Collider[] allColliders;

	/// <summary>
	/// Arrow place and kind per step, for the horizontal [0] and vertical [1] screen.
	/// </summary>
	public Vector3[] ArrowPosH = { new Vector3(0f, -150f, -400f), new Vector3(-330f, 200f, -400f) };
	public Vector3[] ArrowPosV = { new Vector3(0f, -250f, -400f), new Vector3(-200f, 380f, -400f) };
	public GoeTutorialsArrow.ARROW_TYPE[] ArrowType = { GoeTutorialsArrow.ARROW_TYPE.RIGHT, GoeTutorialsArrow.ARROW_TYPE.LEFT };

	[HideInInspector]
	public bool NowTutorials = false;

	[HideInInspector]
	public int TutorialStep = -1;

	/// <summary>
	/// Starts the tutorial when the first draw is not done yet.
	/// </summary>
	public void CheckTutorials()
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.SlotRun) == 0)
		{
			NowTutorials = true;
			TutorialStep = 0;

			SlotScene.ChangeMainFrameCollider(false);
			SlotScene.BackButtonCollider.enabled = false;
			SlotScene.ChangeCollider(true);
		}
		else
		{
			NowTutorials = false;
			TutorialStep = -1;
		}

		UpdateTutorials();
	}

	/// <summary>
	/// Puts the arrow on the current step's button (also after a screen rotation).
	/// </summary>
	public void UpdateTutorials()
	{
		if (Arrow == null) return;

		if (!NowTutorials || TutorialStep < 0 || TutorialStep >= ArrowType.Length)
		{
			EraseTutorials();
			return;
		}

		Vector3[] pos = (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) ? ArrowPosV : ArrowPosH;
		Arrow.SetArrow(ArrowType[TutorialStep], pos[TutorialStep]);
	}

	/// <summary>
	/// Hides the arrow.
	/// </summary>
	public void EraseTutorials()
	{
		if (Arrow != null) Arrow.DisabledArrow();
	}

	/// <summary>
	/// After the tutorial draw: only the back button answers, to lead on to the equipment tutorial
	/// on the map.
	/// </summary>
	public void gotoEquip()
	{
		SlotScene.ChangeCollider(false);
		SlotScene.BackButtonCollider.enabled = true;
	}
}
