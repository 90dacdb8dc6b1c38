using UnityEngine;
using System.Collections;

/// <summary>
/// The members of GoeGenericFunction whose types belong to the scenes, the world map and the
/// avatars.
/// </summary>
public partial class GoeGenericFunction
{
	/// <summary>
	/// Size of the UI's virtual screen: the UI root's manual height, and the width that goes with
	/// it at the screen's aspect.
	/// </summary>
	public float VirtualHeight
	{
		get
		{
			UIRoot root = GoeSceneManager.Instance != null ? GoeSceneManager.Instance.uiRoot : null;
			return root != null ? root.manualHeight : RealHeight;
		}
	}

	public float VirtualWidth
	{
		get { return RealHeight > 0f ? VirtualHeight * RealWidth / RealHeight : VirtualHeight; }
	}

	/// <summary>
	/// 技能バトル解放: the stages whose sixth level ("open_flg_rank6") the player has opened and
	/// not yet been told of: the areas (by number) in OpenUltimateBattle, and the event stages
	/// at level 6, which join OpenUltimateBattle.
	/// </summary>
	public void CheckOpenTechnicalBattle(GoeStageSelectManager sManager)
	{
		CheckOpenLevel(sManager.TechnicalBattleOoenNoticeList, 6, "open_flg_rank6", "open_rank6_text", true);
	}

	/// <summary>
	/// 闘技場解放: the same for the eleventh level ("open_flg_rank11").
	/// </summary>
	public void CheckOpenUltimateBattle(GoeStageSelectManager sManager)
	{
		CheckOpenLevel(sManager.UltimateBattleOoenNoticeList, 11, "open_flg_rank11", "open_rank11_text", false);
	}

	/// <summary>
	/// How far up a supporter's model stands on a screen (its controller's offset for it).
	/// </summary>
	public float GetSupporterPositionDiff(SCENE_TYPE type, BriterenAvatar avatar)
	{
		GoePetBattleController pet = avatar != null ? avatar.GetComponent<GoePetBattleController>() : null;
		if (pet == null)
		{
			return 0f;
		}
		switch (type)
		{
		case SCENE_TYPE.WORLD_MAP:
			return pet.WorldMapDiff;
		case SCENE_TYPE.PET_CHANGE:
			return pet.EquipDiff;
		default:
			return pet.PetViewDiff;
		}
	}
}
