/*
 * Shows this object's position in the editor as a small, flat yellow wire box.
 */
using UnityEngine;

public class GoeSlotPosition : MonoBehaviour {
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Vector3 s1;
     
        s1 = new Vector3(0.2f, 0.2f, 0.0001f);
        Gizmos.DrawWireCube(transform.position, s1);

    }
}
