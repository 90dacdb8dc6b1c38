/*
 * Tracks the breaking of two joint anchors and runs the dead skill once two breaks have been
 * reported. Awake and ResetData both call Init, which hands this controller to each anchor.
 * Anchors report back through NotifyBreakAnchor, which forwards to BreakAnchor, and BreakAnchor
 * advances jointState.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenDoubleJointGimmickBattleController2")]
[ExecuteInEditMode]
public class BriterenDoubleJointGimmickBattleController2 : GoeGimmickBattleController2
{
    /// <summary>
    /// State advanced by BreakAnchor: the first report moves Default to HalfBreak, and the second
    /// moves HalfBreak to Break and calls GoDeadSkill.
    /// </summary>
    private enum JointState
    {
        Default,
        HalfBreak,
        Break,
    }

    public GoeJointAnchorGimmickBattleController2 anchor1;

    public GoeJointAnchorGimmickBattleController2 anchor2;

    private JointState jointState;

    public BriterenDoubleJointGimmickBattleController2()
    {
    }

    void Awake()
    {
        Init();
    }

    public override void ResetData()
    {
        base.ResetData();
        Init();
    }

    /// <summary>
    /// Registers this controller with both anchors, so anchor1 and anchor2 must be assigned before
    /// Awake, because this method does not check them for null.
    /// </summary>
    private void Init()
    {
        anchor1.Init(this);
        anchor2.Init(this);
    }

    public void BreakAnchor(GoeJointAnchorGimmickBattleController2 brAnchor)
    {
        if (brAnchor == null)
        {
            return;
        }
        if (anchor1 == null)
        {
            return;
        }
        if (anchor2 == null)
        {
            return;
        }
        // The reported anchor's hinge break force is zeroed before the state check, so a report
        // that arrives in Break state still zeroes it.
        brAnchor.hinge.breakForce = 0.0f;
        // The state counts calls, not distinct anchors: two reports of the same anchor also reach
        // Break, and any report after Break changes nothing.
        switch (jointState)
        {
            case JointState.Default:
                jointState = JointState.HalfBreak;
                break;
            case JointState.HalfBreak:
                jointState = JointState.Break;
                GoDeadSkill();
                break;
        }
    }

    public void NotifyBreakAnchor(GoeJointAnchorGimmickBattleController2 brAnchor)
    {
        BreakAnchor(brAnchor);
    }
}
