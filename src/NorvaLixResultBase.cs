/*
 * Abstract MonoBehaviour base with an overridable getAllMessage callback that does nothing by
 * default.
 */
using UnityEngine;

public abstract class NorvaLixResultBase : MonoBehaviour
{
	public virtual void getAllMessage()
	{
	}
}
