/*
 * Buff attacher that, after the base Init has found the controller, replaces buffCount, buffPower
 * and buffLevel with the levelSettings entry chosen by levelType. That entry comes from either the
 * enemy's skillLevel or the stage's nowStageLv, both 1-based.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/Buff/BriterenLevelBuffAttacher")]
public class BriterenLevelBuffAttacher : BriterenBuffAttacher
{
	[System.Serializable]
	public class LevelSetting
	{
		public int	buffCount;
		public float buffPower;
		public int buffLevel;
	}

	public enum LevelType
	{
		SkillLevel,
		StageRank,
	}

	[SerializeField]
	private LevelType levelType;

	[SerializeField]
	private LevelSetting[] levelSettings;

	protected override void Init()
	{
		base.Init();

		// For example, StageRank with nowStageLv 3 reads levelSettings[2]. Without a controller,
		// or for a non-enemy under SkillLevel, the index stays 0.
		int index = GetIndexAsLevelType();
		LevelSetting level = levelSettings[index];
		// A null entry keeps the values set in the inspector.
		if (level == null)
			return;

		// レベルごとの設定からバフの能力を取得する
		buffCount = level.buffCount;
		buffPower = level.buffPower;
		buffLevel = level.buffLevel;
    }

	private int GetIndexAsLevelType()
	{
		if (TargetBC == null)
			return 0;

		int index = 0;
		switch (levelType)
		{
			case LevelType.SkillLevel:
				if (TargetBC.myUnitType == NorvaLix.UnitType.Enemy)
				{
					GoeRankUpEnemyBattleController enemy = TargetBC as GoeRankUpEnemyBattleController;
					if (enemy != null)
						index = enemy.skillLevel - 1;
				}
				break;
			case LevelType.StageRank:
				if(NorvaLixManager.Instance == null)
					break;

				index = NorvaLixManager.Instance.nowStageLv - 1;
				break;
		}

		return index;
	}
}
