/*
 * Replaces the avatar behind this element's battle controller with a princess order unit avatar,
 * and makes the new unit the current shot player. The player or friend variant is chosen by
 * whether the old avatar's name matches the player ball name. The new avatar is reset and placed
 * at the old avatar's position before the swap. Once ChangeNowShotPlayera succeeds, the new unit
 * takes over the old controller's status and buffs, the old avatar is recycled, and the new unit
 * enters TapSkill mode.
 */
using UnityEngine;

public class GoeSkillAppearPrincessOrderUnitFromBallElement : BriterenSkillBaseElement2
{
	public override void RunElement()
	{
		if (onceFlag || recoveryFlag)
		{
			return;
		}
		if (parentBattleController != null)
		{
			BriterenAvatar avatar = parentBattleController.GetAvatar();
			if (avatar != null && avatar.name != null && GoeAvatarManager.Instance != null)
			{
				// Any name other than the player ball name, including a friend ball, yields the
				// friend unit.
				string avatarName = avatar.name.Equals(GoePrincessBattleController2.PlayerPrincessOrderUnitBallAvatarName) ? GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName : GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName;
				BriterenAvatar avatar2 = GoeAvatarManager.Instance.GetAvatar(avatarName, true);
				if (avatar2 != null)
				{
					Transform myTransform = avatar.myTransform;
					avatar2.ResetData();
					avatar2.SetColliderLayer(19);
					// Only the position is carried over; rotation and scale start fresh.
					avatar2.myTransform.position = ((myTransform != null) ? myTransform.position : Vector3.zero);
					avatar2.myTransform.rotation = Quaternion.identity;
					avatar2.myTransform.localScale = Vector3.one;
					BriterenPlayerBattleController2 goePlayerBattleController = parentBattleController as BriterenPlayerBattleController2;
					BriterenPlayerBattleController2 component = avatar2.GetComponent<BriterenPlayerBattleController2>();
					// If the swap is refused, the new avatar stays reset and positioned but is not
					// configured further, and the ball avatar is not recycled.
					if (component != null && goePlayerBattleController != null && NorvaLixManager.Instance != null && NorvaLixManager.Instance.ChangeNowShotPlayera(goePlayerBattleController, component))
					{
						component.SetMuteki(goePlayerBattleController.IsMuteki());
						component.SetUnitType(goePlayerBattleController.myUnitType);
						goePlayerBattleController.ResetRigidbodyVelocity(false);
						component.ResetRigidbodyVelocity(false);
						component.SetAlphaAnimation(1f, 0f, no2: false);
						component.SetAttribute(goePlayerBattleController.GetAtkAttribute());
						component.atkPower = goePlayerBattleController.atkPower;
						component.SetSkillLevel(goePlayerBattleController.GetSkillLevel());
						if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
						{
							// Reflect damage reduction is the sum of the main and sub effect
							// values; the third buff argument is always 0.
							component.SetBuff(GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.HpUp), GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.AttackUp), 0, GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.ReflectDamageReduction) + GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.SubEffectType.ReflectDamageReduction));
						}
						if (goePlayerBattleController.CheckPowerUpSweets())
						{
							component.StartBodyScalingIn(NorvaLix.PowerUpType.PrincessOrder, instant: true);
						}
						// Skill buffs are copied from the old controller before that controller's
						// buffs are reset.
						component.CopySkillBuff(goePlayerBattleController, false);
						GoeAvatarManager.Instance.RecycleAvatar(avatar);
						goePlayerBattleController.ResetAllSkillBuff(forced: false);
						component.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
						component.SetNowMode(NorvaLix.CharaMode.TapSkill);
						component.GoTapSkill();
					}
				}
			}
		}
	}
}
