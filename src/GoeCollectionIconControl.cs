/*
 * Base icon that keeps its collection entry and top object; SettingIconList is virtual for
 * subclasses.
 */
using UnityEngine;

public class GoeCollectionIconControl : MonoBehaviour
{
	public GoeCollectionListControl CollectionListControl;

	public GoeCollectionObjectInfo Data { get; set; }

	public GameObject TopObject { get; set; }

	public virtual void SettingIconList(GoeCollectionObjectInfo objectInfo)
	{
		Data = objectInfo;
	}
}
