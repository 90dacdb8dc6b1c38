/*
 * A player character whose attacks randomly switch between the devil form and a special form. Each
 * tap-skill or normal-skill call rolls IsSummonDevill once. The devil form uses the avatar's tap
 * and normal skills, or else the tapSkillNames and normalSkillNames arrays. The special form uses
 * the avatar's ex-skills, or else the special arrays. Normal skills also pick a right or left
 * version from the facing direction. The left and special arrays are added to the asset bundle
 * list so they load with the base's names.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BriterenDevilManPlayerBattleController2 : BriterenPlayerBattleController2 {
#region special acs
    public string[] normalSkillNamesLeft;
    public string[] specialSkillNames;
    public string[] specialSkillNamesLeft;
    public string[] specialTapSkillNames;
    public string surpriseSkillName;

    [SerializeField]
    bool TEST_FORCE_IKEMEN;
    [SerializeField]
    bool TEST_FORCE_LEFT;

    [SerializeField, Header("スキル持ち武器用設定")]
    int exSpecialSkillIndex;
    // ゲーム設定
    const int ID_SPECIAL_SUMMON = 800000940;
    const int DEFAULT_RATE = 1;
    /// <summary>
    /// Overwritten on every SpecialRate read.
    /// </summary>
    int specialRate = DEFAULT_RATE;

    [SerializeField]
    int leftExSpecialSkillIndex = 1;
    [SerializeField]
    int tapExSpecialSkillIndex = 2;
#endregion

    public int SpecialRate {
        get {
            string text = GoeDataTableManager.Instance.GetText(ID_SPECIAL_SUMMON);
            // The rate is read from table text on each access. Text that is not an integer makes
            // the getter return DEFAULT_RATE, which is 1.
            if(int.TryParse(text, out specialRate)) {
                return specialRate;
            }
            return DEFAULT_RATE;
        }
    }

    protected override void getAssetBundleNames(
                                                ArrayList abnames) { 
        base.getAssetBundleNames(abnames);
        // 左用
        if (normalSkillNamesLeft != null) {
            foreach(string skill in normalSkillNamesLeft) {
                abnames.Add(skill);
            }
        }
        if (specialSkillNames != null) {
            foreach(string skill in specialSkillNames) {
                abnames.Add(skill);
            }
        }
        if (specialSkillNamesLeft != null) {
            foreach(string skill in specialSkillNamesLeft) {
                abnames.Add(skill);
            }
        }
        if (specialTapSkillNames != null) {
            foreach(string skill in specialTapSkillNames) {
                abnames.Add(skill);
            }
        }
    }



#region special acs
	// タップスキルの変更
	public override void GoTapSkill(int index) {

        string skillname = null;
        // The roll happens once per call, so the avatar lookup and the array lookup below use the
        // same form.
        bool isDevil = IsSummonDevill();

        if (myAvatar) {
            if (isDevil) {
                skillname = myAvatar.GetTapSkillAssetName(index);
            } else {
                // The special form asks the avatar for ex-skill slot tapExSpecialSkillIndex, which
                // is 2 by default.
                skillname = myAvatar.GetExskillAssetName(index, tapExSpecialSkillIndex);
            }
        }

        // Only a null result falls back to the arrays. An index outside the array leaves skillname
        // null.
        if (skillname == null) {
            if (isDevil) {
                if (tapSkillNames != null &&
                    0 <= index && index < tapSkillNames.Length) {
                    skillname = tapSkillNames[index];
                }
            } else {
                if (specialTapSkillNames != null &&
                    0 <= index && index < specialTapSkillNames.Length) {
                    skillname = specialTapSkillNames[index];
                }
            }
        }
        goSkill(skillname, true);
        adjustTapSkillCamera();
	}

	// ノーマルスキルの発動
	public override void GoNormalSkill(int index, bool isMain) {

        string skillname = null;
        bool isDevil = IsSummonDevill();

        if (myAvatar) {
            if (isDevil) {
                skillname = myAvatar.GetNormalSkillAssetName(index,
                                                             CheckRightDirection());
            } else {
                // Right-facing special skills use exSpecialSkillIndex, and left-facing ones use
                // leftExSpecialSkillIndex, which is 1 by default.
                int exIndex = CheckRightDirection() ? this.exSpecialSkillIndex :
                    leftExSpecialSkillIndex;
                skillname = myAvatar.GetExskillAssetName(index, exIndex);
            }
        }

        // Both null and empty results from the avatar fall back to the arrays.
        if (string.IsNullOrEmpty(skillname)) {
            skillname = getExecNormalSkillName(index, isDevil);
        }

        goSkill(skillname, isMain);
	}
#endregion

    protected override void Update() {
        base.Update();
        // While this test flag is on, a right-facing character gets FixedLeftTransform every
        // frame.
        if (TEST_FORCE_LEFT) {
            if (CheckRightDirection()) {
                FixedLeftTransform();
            }
        }
    }

    // 遍歴の進む方向に必要なスキル名
    private string getExecNormalSkillName(int index, bool isDevil)
    {
        // Returns an empty string when the chosen array is null or the index is out of range.
        string skillname = string.Empty;
        if (CheckRightDirection()) {
            if (isDevil) {
                if (normalSkillNames != null && 0 <= index &&
                    index < normalSkillNames.Length) {
                    skillname = normalSkillNames[index];
                }
            } else {
                if (specialSkillNames != null && 0 <= index &&
                    index < specialSkillNames.Length) {
                    skillname = specialSkillNames[index];
                }
            }
        } else {
            if (isDevil) {
                if (normalSkillNamesLeft != null && 0 <= index &&
                    index < normalSkillNamesLeft.Length) {
                    skillname = normalSkillNamesLeft[index];
                }
            } else {
                if (specialSkillNamesLeft != null && 0 <= index &&
                    index < specialSkillNamesLeft.Length) {
                    skillname = specialSkillNamesLeft[index];
                }
            }
        }
        return skillname;
    }

    private bool IsSummonDevill() {

        bool isDevil = true;

        // Random.Range with integer bounds returns 0 to 99, so SpecialRate acts as a percentage.
        // For example, a rate of 1 picks the special form only on a roll of 0.
        int deleteRate = Random.Range(0, 100);

        // TEST_FORCE_IKEMEN forces the special form whatever the roll.
        if (deleteRate < SpecialRate || TEST_FORCE_IKEMEN) {
            isDevil = false;
        }

        return isDevil;
    }
}
// EOF
