// Stand-in for NGUI 2.x dragging (UIDraggablePanel, UIDragPanelContents, UIDragObject, UIDraggableCamera,
// UIDragCamera). Nothing is drawn, so there is no content size to scroll against: a dragged object follows the
// drag (a dragged camera moves against it), and the rest hold the values the game sets.
using UnityEngine;

/// <summary>A clipped panel whose contents can be scrolled.</summary>
public class UIDraggablePanel : MonoBehaviour
{
    public Vector3 currentMomentum = Vector3.zero;
    public bool repositionClipping;

    /// <summary>Stops a spring that is still pulling the panel.</summary>
    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    /// <summary>Scroll bars would be shown or hidden by the content's size; here none are drawn.</summary>
    public void UpdateShouldMove() { }
}

/// <summary>Lets a press on its object scroll a draggable panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
}

/// <summary>Moves its target by each drag.</summary>
public class UIDragObject : MonoBehaviour
{
    public Transform target;

    void OnDrag(Vector2 delta)
    {
        if (enabled && target != null) target.localPosition += new Vector3(delta.x, delta.y, 0f);
    }

    /// <summary>No scroll momentum is kept, so nothing is left to stop.</summary>
    public void ResetScroll() { }
}

/// <summary>A camera that drags over the contents under rootForBounds.</summary>
public class UIDraggableCamera : MonoBehaviour
{
    public Transform rootForBounds;
    /// <summary>How much a drag moves the camera on each axis.</summary>
    public Vector2 scale = Vector2.one;

    /// <summary>Moves the camera against the drag, so the contents follow the finger.</summary>
    internal void Drag(Vector2 delta)
    {
        if (enabled) transform.localPosition -= new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
    }
}

/// <summary>Lets a press on its object drag a draggable camera.</summary>
public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;

    void OnDrag(Vector2 delta)
    {
        if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
    }
}
