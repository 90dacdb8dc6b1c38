/*
 * Blocks repeated clicks: each OnClick call disables this object's collider, and a coroutine
 * re-enables it after clickConstrainTime seconds.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Sound/BriterenButtonOneClickConstrain")]
public class BriterenButtonOneClickConstrain : MonoBehaviour
{
	public float clickConstrainTime = 1f;

	private void OnClick()
	{
		base.GetComponent<Collider>().enabled = false;
		base.StartCoroutine(this.EnableColliderAfterAssignedTime());
	}

	private IEnumerator EnableColliderAfterAssignedTime()
	{
		yield return new WaitForSeconds(this.clickConstrainTime);
		base.GetComponent<Collider>().enabled = true;
		yield break;
	}
}
