/*
 * Keeps an NGUI scroll bar in step with a draggable list camera. Each frame, unless the bar is
 * pressed, Update finds the vertical extent of every BoxCollider under the camera's bounds root,
 * works out how far the camera can move and where it is, and sets the bar's size and value.
 * Pressing the bar pauses Update; dragging the bar or releasing the background moves the camera
 * from the bar value instead.
 */
using UnityEngine;
 
//
// Support the controller of ListView(SCV) things
//
[RequireComponent(typeof(UIScrollBar))]
public class GoeScrollBarListController : MonoBehaviour
{
	public UIViewport uiviewPort;
	public UIDraggableCamera draggableCamera;
	public GameObject ScrollAreaObj;
	
	public UIScrollBar scrollBar;
	
	public float startPos; // upper initial postion
	public float endYPos; // lower initial position
	
	/// <summary>
	/// Camera y at the top of the list; camera movement is measured downward from this value.
	/// </summary>
	public float cameraStartPosY = -120;
	
	/// <summary>
	/// How far the camera has moved down from cameraStartPosY.
	/// </summary>
	public float movePos;
	/// <summary>
	/// Content height minus the visible height, which is taken from ScrollAreaObj's y scale.
	/// </summary>
	public float moveRange;
	
	/// <summary>
	/// True when Update itself changed the bar value, so OnScrollBarChange does not move the camera
	/// back.
	/// </summary>
	public bool userUpdate;
	
	private bool autoUpdate = true;
	
	void Start()
	{
		if (scrollBar.background != null && scrollBar.background.GetComponent<Collider>() != null)
		{
			UIEventListener listenerBG = UIEventListener.Get( scrollBar.background.gameObject );
			listenerBG.onPress += OnPressBackground;
			listenerBG.onDrag += OnDragBackground;
		}
		
		if (scrollBar.foreground != null && scrollBar.foreground.GetComponent<Collider>() != null)
		{
			UIEventListener listenerFG = UIEventListener.Get( scrollBar.foreground.gameObject );
			listenerFG.onPress += OnPressForeground;
			listenerFG.onDrag += OnDragForeground;
		}
		
		// init as startup
		autoUpdate = true;
	}
	
	void OnEnable()
	{
	}
	
	void OnDiable()
	{
		
	}
	
	void Update()
	{
		if (autoUpdate == false)
		{
			 
			return;
		}
		userUpdate = false;
		
		BoxCollider[] col = draggableCamera.rootForBounds.GetComponentsInChildren<BoxCollider>();
		if (col == null || col.Length == 0)
		{
			return;
		}
		for (int i = 0; i < col.Length; i++)
		{
			BoxCollider comp = col[i];

			// Each item spans its parent's local y plus and minus half the collider height; for
			// example, a parent at -100 with size.y 80 spans -60 to -140.
			float currVerticalLength =
					comp.transform.parent.localPosition.y + comp.size.y / 2;
			float currUnderVerticalLength =
					comp.transform.parent.localPosition.y - comp.size.y / 2;
			// The first collider sets the bounds; later colliders can only widen them.
			if (i == 0)
			{
				startPos = currVerticalLength;
				endYPos = currUnderVerticalLength;
			}
			if (currVerticalLength > startPos)
			{
				startPos = currVerticalLength;
			}
			if (currUnderVerticalLength < endYPos)
			{
				endYPos = currUnderVerticalLength;
			}
		}
		
		float cameraCurrPos = draggableCamera.transform.localPosition.y;
		movePos = cameraStartPosY - cameraCurrPos + 0;
		// Example: content from 0 to -600 in an area 400 high gives moveRange 200, and a camera at
		// -220 with start -120 gives movePos 100, value 0.5 and bar size 400 / 600.
		moveRange = (startPos - endYPos) - ScrollAreaObj.transform.localScale.y;
		
		bool chkBarSize = ((startPos - endYPos) > 0); // row > window
		if (chkBarSize)
		{
			float barSize = 0;
			if (moveRange == 0)
			{
				barSize = 0;
			}
			// Content shorter than the area uses content divided by area; longer content uses area
			// divided by content.
			if (moveRange < 0)
			{
				barSize = ((startPos - endYPos) / ScrollAreaObj.transform.localScale.y);
			}
			else if (moveRange > 0)
			{
				barSize = ScrollAreaObj.transform.localScale.y / (startPos - endYPos);
			}
			scrollBar.gameObject.SetActiveRecursively(true);
			scrollBar.barSize = barSize;
			
			float newScrollValue = movePos / moveRange;
			// The value is clamped to [0, 1] before being applied.
			if (newScrollValue < 0)
			{
				newScrollValue = 0;
			}
			if (newScrollValue > 1)
			{
				newScrollValue = 1;
			}
			if (scrollBar.scrollValue != newScrollValue)
			{
				userUpdate = true;
				scrollBar.scrollValue = newScrollValue;
			}
		}
		else
		{
			// With no positive content height, the bar is reset to the top with zero size.
			scrollBar.scrollValue = 0;

			scrollBar.barSize = 0;
		}
	}
	
	// scrollbar
	private void OnScrollBarChange(UIScrollBar sb)
	{
		// Only values strictly between 0 and 1 move the camera here.
		if (sb.scrollValue > 0 && sb.scrollValue < 1)
		{
			if (userUpdate == true)
			{
				return;
			}
			float newMovePos = scrollBar.scrollValue * moveRange;
			draggableCamera.transform.localPosition = new Vector3(
				draggableCamera.transform.localPosition.x,
				cameraStartPosY - (newMovePos),
				draggableCamera.transform.localPosition.z);
			return;
		}
	}
	
	// Callback of background of scrollbar
	// when press idle called
	//          drag called
	private void OnPressBackground(GameObject go, bool isPressed)
	{
		// On release the camera jumps to the bar value before automatic updates resume.
		if (isPressed == false)
		{
			// update slider pos by camera position
			float newMovePos = scrollBar.scrollValue * moveRange;
			draggableCamera.transform.localPosition = new Vector3(
				draggableCamera.transform.localPosition.x,
				cameraStartPosY - (newMovePos),
				draggableCamera.transform.localPosition.z);
		}
		if (isPressed == true)
		{
			autoUpdate = false;
		}
		else
		{
			autoUpdate = true;
		}
	}

	private void OnDragBackground(GameObject go, Vector2 delta)
	{

		
	}
	
	// Callback of foreground of scrollbar
	// when press idle called
	//          drag called
	private void OnPressForeground(GameObject go, bool isPressed)
	{
		if (isPressed == true)
		{
			autoUpdate = false;
		}
		else
		{
			autoUpdate = true;
		}
			
	}
	
	private void OnDragForeground(GameObject go, Vector2 delta)
	{

		// Maps the bar value back to a camera y: value 0.5 with moveRange 200 and start -120 gives
		// -220.
		float newMovePos = scrollBar.scrollValue * moveRange;
		draggableCamera.transform.localPosition = new Vector3(
			draggableCamera.transform.localPosition.x,
			cameraStartPosY - (newMovePos),
			draggableCamera.transform.localPosition.z);
		
	}
}
