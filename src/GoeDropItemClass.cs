/*
 * Holds one drop item's id, whether the user owns it, and its box types.
 */
using UnityEngine;

public class GoeDropItemClass {
	public int	itemId;
	public bool	haveFlg;
	public NorvaLix.DropItemType[]	boxType;
}
