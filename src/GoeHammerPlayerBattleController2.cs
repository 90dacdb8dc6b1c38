/*
 * A hammer player controller whose normal and tap skills switch to critical variants.
 * CalcHammerCriticalPower rolls against a rate in units of 1/10000, built from the base rate,
 * equipment and supporter CriticalUp buffs and addCriticalPower. On success, ChangeCriticalFlag
 * makes the skill calls pick critical names, and DecisionCriticalRate becomes the normal clamped
 * rate; on failure it is 0. SelectNormalSkill and GoTapSkill roll, while GoNormalSkill only reads
 * the flag left by the latest roll. GetAtkCriticalPower reports the stored rate, except Shot mode
 * and HitSkill mode, which overwrite it first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Coroutine = System.Collections.IEnumerator;

[ExecuteInEditMode]
public class GoeHammerPlayerBattleController2 : BriterenPlayerBattleController2
{
    /// <summary>
    /// Fallback skill names indexed like the tap and normal skills, used when the avatar gives no
    /// critical asset name.
    /// </summary>
    public string[] criticalTapSkillName;
    public string[] criticalNormalSkillName;

    /// <summary>
    /// 決定クリティカル率
    /// </summary>
    private int DecisionCriticalRate;

    /// <summary>
    /// クリティカル判定チェンジフラグ
    /// </summary>
    private bool ChangeCriticalFlag;

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        // Null arrays are skipped; every element, including null entries, is added.
        if (criticalTapSkillName != null)
        {
            foreach (string name in criticalTapSkillName)
            {
                abnames.Add(name);
            }
        }
        if (criticalNormalSkillName != null)
        {
            foreach (string name in criticalNormalSkillName)
            {
                abnames.Add(name);
            }
        }
    }

    /// <summary>
    /// A total of 10000 or more always succeeds. Otherwise an integer roll from 0 to 9999 must fall
    /// below the total: a total of 2500 succeeds on rolls 0 to 2499, which is 25%. The value 20000
    /// only marks success until it is replaced below.
    /// </summary>
    private void CalcHammerCriticalPower()
    {
        int CriticalPower = GoeDynamicStatusManager.Instance.battleBaseCriticalRate;
        
        CriticalPower += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.CriticalUp);

        if (GoeGenericFunction.Instance != null)
        {
            CriticalPower += GoeGenericFunction.Instance.GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType.CriticalUp);
        }

        CriticalPower += addCriticalPower;

        if (CriticalPower >= 10000)
        {
            DecisionCriticalRate = 20000;
        }
        else
        {
            float random = Random.Range(0, 10000);

            if(random<CriticalPower)
            {
                DecisionCriticalRate = 20000;
            }
            else
            {
                DecisionCriticalRate = 0;
            }
        }
        // On success the stored rate becomes the clamped normal rate, which leaves out
        // addCriticalPower; on failure it stays 0.
        if (DecisionCriticalRate == 20000)
        {
            ChangeCriticalFlag = true;
            DecisionCriticalRate = CalcNormalCriticalPower();
        }
        else
        {
            ChangeCriticalFlag = false;
        }
    }

    /// <summary>
    /// 通常クリティカル判定
    /// </summary>
    private int CalcNormalCriticalPower()
    {
        // Adds the same three sources as the hammer roll but without addCriticalPower, then clamps
        // the sum to 0 to 10000, so a sum of 12000 gives 10000 and one of −300 gives 0.
        int CriticalPower = 0;

        CriticalPower = GoeDynamicStatusManager.Instance.battleBaseCriticalRate;

        CriticalPower += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.CriticalUp);

        if (GoeGenericFunction.Instance != null)
        {
            CriticalPower += GoeGenericFunction.Instance.GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType.CriticalUp);
        }

        CriticalPower = Mathf.Clamp(CriticalPower, 0, 10000);

        return CriticalPower;
    }
    /// <summary>
    /// The overwrite in Shot and HitSkill mode persists in DecisionCriticalRate; other modes return
    /// whatever the last roll stored.
    /// </summary>
    public override int GetAtkCriticalPower()
    {
        if (nowMode == NorvaLix.CharaMode.Shot)
        {
            DecisionCriticalRate = 0;
        }
        else if (nowMode == NorvaLix.CharaMode.HitSkill)
        {
            DecisionCriticalRate = CalcNormalCriticalPower();
        }
        return DecisionCriticalRate;
    }

    /// <summary>
    /// Rolls first so the following GoNormalSkill sees a fresh flag; the skill index is skillLevel
    /// − 1, so level 3 uses index 2.
    /// </summary>
    public override void SelectNormalSkill()
    {
        CalcHammerCriticalPower();
        normalSkillIndex = skillLevel - 1;
    }

    /// <summary>
    /// Rolls its own critical before choosing a name. The avatar's asset name is preferred, and the
    /// arrays are used only when it returns null. An index outside the array leaves the name null,
    /// and that null is passed to goSkill.
    /// </summary>
    public override void GoTapSkill(int index)
    {
        string skillName = null;

        CalcHammerCriticalPower();

        if (myAvatar)
        {
            if (ChangeCriticalFlag)
            {
                skillName = myAvatar.GetTapCriticalSkillAssetName(index);
            }
            else
            {
                skillName = myAvatar.GetTapSkillAssetName(index);
            }
        }
        if (skillName == null)
        {
            if (ChangeCriticalFlag)
            {
                if (criticalTapSkillName != null && index >= 0 && index < criticalTapSkillName.Length)
                {
                    skillName = criticalTapSkillName[index];
                }
            }
            else
            {
                if (tapSkillNames != null && index >= 0 && index < tapSkillNames.Length)
                {
                    skillName = tapSkillNames[index];
                }
            }
        }

        goSkill(skillName, true, false);

        // ZoomOut never zooms in past the current size. It drops the offset's x, mirrors z when
        // the character faces negative z (an offset z of 2 becomes −2), and adds the result to the
        // character's position.
        if (tapCameraMode != TapCameraMode.None)
        {
            Goe2DCameraController cam = NorvaLixManager.Instance.GetCameraScr();

            if (cam)
            {
                switch (tapCameraMode)
                {
                    case TapCameraMode.AllCharacterCamera:
                        cam.SetAutoCameraToAllCharacter(0.6f, myTransform, 3.0f, false, false,
                            Goe2DCameraController.EndLimitMode.None);
                        break;
                    case TapCameraMode.ZoomOut:
                        float cameraZoom = Mathf.Max(cameraZoomSize, cam.GetNowCameraSize());
                        Vector3 cameraOffset = new Vector3(0.0f, cameraZoomOffset.y, cameraZoomOffset.z);
                        if (myTransform.forward.z < 0)
                        {
                            cameraOffset.z = -cameraOffset.z;
                        }
                        cameraOffset += myTransform.position;
                        cam.SetAutoCameraToPosition(cameraOffset, cameraZoom, 0.6f, false, false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Does not roll; it uses ChangeCriticalFlag as last set. Critical names come from
    /// GetCriticalNormalSkillAssetName in the default battle mode and from the preview variant
    /// otherwise. Only the non-critical lookup passes the facing direction.
    /// </summary>
    public override void GoNormalSkill(int index, bool isMain)
    {
        string skillName = null;

        if (myAvatar)
        {
            if (ChangeCriticalFlag)
            {
                if (NorvaLixManager.Instance.battleMode == default(NorvaLixManager.BattleMode))
                {
                    skillName = myAvatar.GetCriticalNormalSkillAssetName(index);
                }
                else
                {
                    skillName = myAvatar.GetCriticalNormalSkillAssetNameforPreView(index);
                }
            }
            else
            {
                skillName = myAvatar.GetNormalSkillAssetName(index, CheckRightDirection());
            }
        }
        if (skillName == null)
        {
            if (ChangeCriticalFlag)
            {
                if (criticalNormalSkillName != null && index >= 0 && index < criticalNormalSkillName.Length)
                {
                    skillName = criticalNormalSkillName[index];
                }
            }
            else
            {
                if (normalSkillNames != null && index >= 0 && index < normalSkillNames.Length)
                {
                    skillName = normalSkillNames[index];
                }
            }
        }

        goSkill(skillName, isMain, false);
    }

    /// <summary>
    /// デバック用ノーマルスキルメソッド
    /// </summary>
    public void StartNormalSkill(int index,bool critical)
    {
        // Forces the flag instead of rolling; DecisionCriticalRate is left as it was.
        if (critical)
        {
            ChangeCriticalFlag = true;
        }
        else
        {
            ChangeCriticalFlag = false;
        }

        GoNormalSkill(index, true);
    }
    /// <summary>
    /// デバック用タップスキルメソッド
    /// </summary>
    public void StartTapSkill(int index,bool critical)
    {
        if (critical)
        {
            ChangeCriticalFlag = true;
        }
        else
        {
            ChangeCriticalFlag = false;
        }

        GoTapSkill(index);
    }

}
