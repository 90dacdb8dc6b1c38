/*
 * Toggles the object's local y rotation between 0 and 180 degrees every flipTime seconds, forever,
 * using the Transform cached in Awake.
 */
using UnityEngine;
using System.Collections;

public class GoePrincessEffectFlip : MonoBehaviour {

	private Transform myTransform;

	public float flipTime = 0.5f;
	
	void Awake()
	{
		this.myTransform = this.transform;
	}
	
	void Start()
	{
		StartCoroutine(this.startFlip());
	}

	IEnumerator startFlip()
	{
		int sw = 0;
		while(true) {
			yield return new WaitForSeconds(this.flipTime);
			sw = (sw+1)%2;
			this.myTransform.localEulerAngles = new Vector3(0, sw * 180f, 0);
		}
	}

}
