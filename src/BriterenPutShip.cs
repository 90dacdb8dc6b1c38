/*
 * Shows or hides a ship object and all its children; Awake caches the GameObject that Disp relies
 * on.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenPutShip")]
public class BriterenPutShip : MonoBehaviour
{
    private GameObject myGameObject;
    public bool exWaveDispShip = false;

    void Awake()
    {
		myGameObject = gameObject;
    }
    public void Disp(bool sw)
    {
        if (myGameObject.active != sw)
        {
            myGameObject.SetActiveRecursively(sw);
        }
    }
}
