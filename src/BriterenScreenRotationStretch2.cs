/*
 * Switches this object's local position, rotation and scale, plus extra transforms, TweenScale
 * ranges and an active target, between two configured sets of values chosen by GoeSceneManager's
 * screen aspect: HORIZONTAL uses the H fields and any other value uses the V fields. Awake runs
 * the parameterless ChangeScreenRotationStretch, which applies the other aspect first and the
 * current one last, so the current aspect's values end up set. Each pass toggles the active
 * target, then sets position (option arrays, the offset from another instance, then Z options),
 * rotation, scale and tween ranges, each behind its own bool. The offset step reads fields of
 * positonDiffTarget and also writes its positonBase. editorSetup fills empty H and V option slots
 * from their counterpart at the same index.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenRotationStretch2")]
public class BriterenScreenRotationStretch2 : MonoBehaviour
{
    /// <summary>
    /// Either pins objTrans to the fixed local position pos or, when targetTrans is set, copies
    /// targetTrans's local position; entries with no objTrans are skipped.
    /// </summary>
    [Serializable]
    public class PositionOption
    {
        public Transform objTrans;

        public Vector3 pos;

        public Transform targetTrans;
    }

    /// <summary>
    /// Like PositionOption, but only the local z of objTrans is replaced, by posZ or by
    /// targetTrans's local z, while x and y are kept.
    /// </summary>
    [Serializable]
    public class PositionOptionZ
    {
        public Transform objTrans;

        public float posZ;

        public Transform targetTrans;
    }

    /// <summary>
    /// Sets objTrans's local scale to scale, or to targetTrans's local scale when targetTrans is
    /// set.
    /// </summary>
    [Serializable]
    public class PositionOptionScale
    {
        public Transform objTrans;

        public Vector3 scale;

        public Transform targetTrans;
    }

    /// <summary>
    /// Overwrites the from and to of tweenScale, taken from tagetTweenScale when that is set and
    /// from the stored vectors otherwise.
    /// </summary>
    [Serializable]
    public class TweenScaleOption
    {
        public TweenScale tweenScale;
        
        public Vector3 from;
        
        public Vector3 to;

        public TweenScale tagetTweenScale;
    }

    /// <summary>
    /// Tells setObjcetSort which aspect's base position and offset vector to read from
    /// positonDiffTarget.
    /// </summary>
    private enum DefPositionDiff
    {
        H_ACTIVE,
        V_ACTIVE
    }

    /// <summary>
    /// When true, the y of positionH or positionV is multiplied by the UI root's manualHeight
    /// divided by 614 in horizontal or by 1024 otherwise.
    /// </summary>
    public bool aspectFit;
    
    public bool positoinStretch;
    
    public Vector3 positionH;
    
    public Vector3 positionV;
    
    public bool positionDiffH;
    
    public bool positionDiffV;

    /// <summary>
    /// Per-step offset read by another instance whose positonDiffTarget points here; a nonzero x or
    /// y selects the axis that the offset moves along.
    /// </summary>
    public Vector3 positonDiffH = Vector3.zero;
    
    public Vector3 positonDiffV = Vector3.zero;

    /// <summary>
    /// Instance whose position, base and offsets are used when positionDiffH or positionDiffV is
    /// on; when it is null the offset step does nothing.
    /// </summary>
    public BriterenScreenRotationStretch2 positonDiffTarget;
    
    /// <summary>
    /// Number of offset steps this object is placed away from positonDiffTarget.
    /// </summary>
    public int positonIndex;
    
    /// <summary>
    /// Overwritten by an instance that targets this one, with this instance's positionH or
    /// positionV; zero components mean the caller keeps its own value.
    /// </summary>
    public Vector3 positonBase;
    
    public PositionOption[] positionOptionH;
    
    public PositionOption[] positionOptionV;
    
    /// <summary>
    /// Both sync flags only affect editorSetup; when positonTargetObjSyncHV is true, targetTrans is
    /// copied between the arrays instead of objTrans.
    /// </summary>
    public bool positonObjSyncHV;
    
    public bool positonTargetObjSyncHV;
    
    /// <summary>
    /// Shared by both aspects and applied after the other position steps, so it sets the final z of
    /// its objects.
    /// </summary>
    public PositionOptionZ[] positionOptionZ;
    
    public bool rotationStretch;
    
    public Vector3 rotationH;
    
    public Vector3 rotationV;
    
    public bool scaleStretch;
    
    public Vector3 scaleH;
    
    public Vector3 scaleV;
    
    public PositionOptionScale[] scaleOptionH;
    
    public PositionOptionScale[] scaleOptionV;
    
    public bool scaleTweenOption;
    
    public TweenScaleOption[] tweenScaleOptionH;
    
    public TweenScaleOption[] tweenScaleOptionV;
    
    /// <summary>
    /// activeH and activeV give the state activeTarget is switched to for each aspect.
    /// </summary>
    public bool activeSwitch;
    
    public bool activeH = true;
    
    public bool activeV = true;
    
    public GameObject activeTarget;

    private void Awake()
    {
        ChangeScreenRotationStretch();
    }

    /// <summary>
    /// Pairs H and V entries by index and only fills a slot that is still null, so existing
    /// references on either side are kept; H is copied into V first, then V into H.
    /// </summary>
    private void editorSetup()
    {
        if (positonObjSyncHV && positionOptionH != null && positionOptionH.Length > 0 && positionOptionV != null && positionOptionV.Length > 0)
        {
            for (int i = 0; i < positionOptionH.Length; i++)
            {
                PositionOption positionOption = positionOptionH[i];
                if (positonTargetObjSyncHV)
                {
                    if (positionOption != null && positionOption.targetTrans != null && positionOptionV[i] != null && positionOptionV[i].targetTrans == null)
                    {
                        positionOptionV[i].targetTrans = positionOption.targetTrans;
                    }
                    continue;
                }
                if (positionOption != null && positionOptionV[i] != null && positionOptionV[i].objTrans == null)
                {
                    positionOptionV[i].objTrans = positionOption.objTrans;
                }
            }
            for (int i = 0; i < positionOptionV.Length; i++)
            {
                PositionOption positionOption = positionOptionV[i];
                if (positonTargetObjSyncHV)
                {
                    if (positionOption != null && positionOption.targetTrans != null && positionOptionH[i] != null && positionOptionH[i].targetTrans == null)
                    {
                        positionOptionH[i].targetTrans = positionOption.targetTrans;
                    }
                }
                else if (positionOption != null && positionOptionH[i] != null && positionOptionH[i].objTrans == null)
                {
                    positionOptionH[i].objTrans = positionOption.objTrans;
                }
            }
        }
    }

    public void ChangeScreenRotationStretch()
    {
        // Without a scene manager instance nothing is changed.
        if ((bool)GoeSceneManager.Instance)
        {
            float hscl = 1f;
            if (aspectFit)
            {
                hscl = GoeSceneManager.Instance.uiRoot.manualHeight;
                // Example: manualHeight 1228 in horizontal gives 1228 / 614 = 2, doubling the
                // stored y; this one factor is passed to both passes below.
                hscl = ((GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) ? (hscl / 614f) : (hscl / 1024f));
            }
            // The opposite aspect is applied first and the current aspect last, so anything both
            // passes write ends with the current values; the opposite pass may also switch
            // activeTarget before the current pass switches it back.
            if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
            {
                ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL, hscl);
            }
            else
            {
                ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL, hscl);
            }
            ChangeScreenRotationStretch(GoeSceneManager.Instance.ScreenAcpect, hscl);
        }
    }

    /// <summary>
    /// Passes a factor of 1, so positions are applied without aspect-fit scaling.
    /// </summary>
    public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa)
    {
        float hscl = 1f;
        ChangeScreenRotationStretch(sa, hscl);
    }

    public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa, float hscl)
    {
        if (sa == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            // The active state is only changed when it differs from activeH; the early return
            // happens only when this call has just deactivated the target, so an already inactive
            // target still gets the rest of the pass.
            if (activeSwitch && (bool)activeTarget && activeTarget.active != activeH)
            {
                activeTarget.SetActiveRecursively(activeH);
                if (!activeH)
                {
                    return;
                }
            }
            if (positoinStretch)
            {
                // Only y is scaled by hscl; x and z are used as stored.
                Vector3 position = new Vector3(positionH.x, positionH.y * hscl, positionH.z);
                base.transform.localPosition = position;
                setPositionOption(positionOptionH);
                if (positionDiffH)
                {
                    // Runs after localPosition was set so it can replace that position with the
                    // offset one.
                    setObjcetSort(position, DefPositionDiff.H_ACTIVE);
                }
                setPositionOptionZ(positionOptionZ);
            }
            if (rotationStretch)
            {
                base.transform.localEulerAngles = rotationH;
            }
            if (scaleStretch)
            {
                base.transform.localScale = scaleH;
                setScaleOption(scaleOptionH);
            }
            if (scaleTweenOption)
            {
                setTweenScaleOption(tweenScaleOptionH);
            }
        }
        else
        {
            // Same as the horizontal branch but driven by activeV and the V fields; this branch
            // handles every aspect other than HORIZONTAL.
            if (activeSwitch && (bool)activeTarget && activeTarget.active != activeV)
            {
                activeTarget.SetActiveRecursively(activeV);
                if (!activeV)
                {
                    return;
                }
            }
            if (positoinStretch)
            {
                Vector3 position = new Vector3(positionV.x, positionV.y * hscl, positionV.z);
                base.transform.localPosition = position;
                setPositionOption(positionOptionV);
                if (positionDiffV)
                {
                    setObjcetSort(position, DefPositionDiff.V_ACTIVE);
                }
                setPositionOptionZ(positionOptionZ);
            }
            if (rotationStretch)
            {
                base.transform.localEulerAngles = rotationV;
            }
            if (scaleStretch)
            {
                base.transform.localScale = scaleV;
                setScaleOption(scaleOptionV);
            }
            if (scaleTweenOption)
            {
                setTweenScaleOption(tweenScaleOptionV);
            }
        }
    }

    /// <summary>
    /// Starts from base_pos, lets each nonzero component of the target's positionH or positionV
    /// replace it, then offsets along the target's x or y by the target's diff vector times
    /// positonIndex. Example: target local x 100, positonDiffH x 50 and positonIndex 3 give this
    /// object x 250, with y and z from base_pos. If both x and y of the vector are nonzero, the y
    /// assignment runs last and overwrites the x result; if both are zero, localPosition stays as
    /// the caller set it.
    /// </summary>
    private void setObjcetSort(Vector3 base_pos, DefPositionDiff defPositionDiffActive)
    {
        if (positonDiffTarget == null || positonDiffTarget.transform == null)
        {
            return;
        }
        Vector3 localPosition = positonDiffTarget.transform.localPosition;
        Vector3 vector = positonDiffTarget.positonDiffV;
        if (defPositionDiffActive != DefPositionDiff.V_ACTIVE)
        {
            vector = positonDiffTarget.positonDiffH;
        }
        // Stores the chosen base on the target itself, so this call changes the other instance's
        // positonBase.
        positonDiffTarget.positonBase = ((defPositionDiffActive != DefPositionDiff.H_ACTIVE) ? positonDiffTarget.positionV : positonDiffTarget.positionH);
        if (positonDiffTarget.positonBase.x != 0f)
        {
            base_pos.x = positonDiffTarget.positonBase.x;
        }
        if (positonDiffTarget.positonBase.y != 0f)
        {
            base_pos.y = positonDiffTarget.positonBase.y;
        }
        if (positonDiffTarget.positonBase.z != 0f)
        {
            base_pos.z = positonDiffTarget.positonBase.z;
        }
        if (vector.x != 0f)
        {
            base.transform.localPosition = new Vector3(localPosition.x, base_pos.y, base_pos.z) + new Vector3(vector.x * positonIndex, 0f, 0f);
        }
        if (vector.y != 0f)
        {
            base.transform.localPosition = new Vector3(base_pos.x, localPosition.y, base_pos.z) + new Vector3(0f, vector.y * positonIndex, 0f);
        }
    }

    /// <summary>
    /// Null entries and entries without objTrans are skipped; targetTrans takes priority over pos.
    /// </summary>
    private void setPositionOption(PositionOption[] set_position_option)
    {
        if (set_position_option == null || set_position_option.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < set_position_option.Length; i++)
        {
            PositionOption positionOption = set_position_option[i];
            if (positionOption != null && !(positionOption.objTrans == null))
            {
                if (positionOption.targetTrans != null)
                {
                    positionOption.objTrans.localPosition = positionOption.targetTrans.localPosition;
                }
                else
                {
                    positionOption.objTrans.localPosition = positionOption.pos;
                }
            }
        }
    }

    /// <summary>
    /// Null entries and entries without objTrans are skipped; targetTrans's scale takes priority
    /// over the stored scale.
    /// </summary>
    private void setScaleOption(PositionOptionScale[] set_scale_option)
    {
        if (set_scale_option == null || set_scale_option.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < set_scale_option.Length; i++)
        {
            PositionOptionScale positionOptionScale = set_scale_option[i];
            if (positionOptionScale != null && !(positionOptionScale.objTrans == null))
            {
                if (positionOptionScale.targetTrans != null)
                {
                    positionOptionScale.objTrans.localScale = positionOptionScale.targetTrans.localScale;
                }
                else
                {
                    positionOptionScale.objTrans.localScale = positionOptionScale.scale;
                }
            }
        }
    }

    private void setPositionOptionZ(PositionOptionZ[] set_position_option_z)
    {
        if (set_position_option_z == null || set_position_option_z.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < set_position_option_z.Length; i++)
        {
            PositionOptionZ positionOptionZ = set_position_option_z[i];
            if (positionOptionZ != null && !(positionOptionZ.objTrans == null))
            {
                // The current position is read first so that only z is replaced.
                Vector3 localPosition = positionOptionZ.objTrans.localPosition;
                if (positionOptionZ.targetTrans != null)
                {
                    positionOptionZ.objTrans.transform.localPosition = new Vector3(localPosition.x, localPosition.y, positionOptionZ.targetTrans.localPosition.z);
                }
                else
                {
                    positionOptionZ.objTrans.transform.localPosition = new Vector3(localPosition.x, localPosition.y, positionOptionZ.posZ);
                }
            }
        }
    }

    /// <summary>
    /// Only the from and to fields are assigned; null entries and entries with no tweenScale are
    /// skipped.
    /// </summary>
    private void setTweenScaleOption(TweenScaleOption[] set_tween_scale_option)
    {
        if (set_tween_scale_option == null || set_tween_scale_option.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < set_tween_scale_option.Length; i++)
        {
            TweenScaleOption tweenScaleOption = set_tween_scale_option[i];
            if (tweenScaleOption == null)
            {
                continue;
            }
            TweenScale tweenScale = tweenScaleOption.tweenScale;
            if (!(tweenScale == null))
            {
                if (tweenScaleOption.tagetTweenScale != null)
                {
                    tweenScale.from = tweenScaleOption.tagetTweenScale.from;
                    tweenScale.to = tweenScaleOption.tagetTweenScale.to;
                }
                else
                {
                    tweenScale.from = tweenScaleOption.from;
                    tweenScale.to = tweenScaleOption.to;
                }
            }
        }
    }
}
