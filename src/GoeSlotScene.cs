using UnityEngine;

/// <summary>
/// The first gacha screen, replaced by GoeSlotScene2. Its machine kinds are still used, and its
/// buttons (GoeSlotButton) report the machine tapped.
/// </summary>
public class GoeSlotScene : MonoBehaviour
{
	/// <summary>
	/// Machine kind as the server's "slot_type" number; the values are those of GoeSlotTypes.
	/// </summary>
	public enum SlotType
	{
		FRIEND			= GoeSlotTypes.FriendSlot,	// フレンド
		MEDAL			= GoeSlotTypes.NormalSlot,	// メダル
		COLABO_CHARA	= 7,						// コラボキャラ
		COLABO_WEAPON	= 8,						// コラボ武器
		KAI				= 9,						// 改
		KAIWEAPON		= 10,						// 改武器
	}

	/// <summary>
	/// Slot id of the machine last tapped (-1 = none).
	/// </summary>
	[HideInInspector]
	public int selectSlotId = -1;

	public void PushSlotButton(int slotId)
	{
		selectSlotId = slotId;
	}
}
