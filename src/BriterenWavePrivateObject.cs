/*
 * Shows or hides its GameObject and children, toggling only when the active state differs.
 */
using UnityEngine;



[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenWavePrivateObject")]
public class BriterenWavePrivateObject : MonoBehaviour
{

	GameObject myGameObject;

	void Awake()
	{
		myGameObject = gameObject;
	}

	public void Disp(bool sw)
	{
		if(myGameObject.active != sw)
		{
			myGameObject.SetActiveRecursively(sw);
		}
	}

}
