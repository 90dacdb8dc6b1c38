/*
 * Moves a gimmick object along an iTween path, with a chain of coaster transforms trailing behind
 * it. Start loads the point array of the first listed path. On each gimmick turn,
 * WaitForUpdatingByGimmickTurn resets progress, fires the configured skill and waits while Update
 * advances the object each frame. Update turns m_Speed into a fraction of the path, corrects that
 * fraction for uneven point spacing, places the head and every coaster, and sets m_Finished once
 * the fraction passes 1, which ends the wait. editorSetup fills the path names and the coaster
 * list from the child hierarchy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class GoeCoasterGimmick : GoeGimmickBattleController2
{
    [SerializeField, Header("GoeCoasterGimmick")]
    List<string> m_PathNames = new List<string>();

    [SerializeField]
    List<Transform> m_Coasters = new List<Transform>();

    [SerializeField]
    string m_InitializeSkillName = string.Empty;

    [SerializeField]
    float m_KeepDistanceValue = 0.01f;

    [SerializeField]
    float m_Speed = 20f;

    int m_CurrentPathIndex = 0;
    Vector3[] m_CurrentPathDatas = new Vector3[0];
    /// <summary>
    /// Starts true, so Update moves nothing until Initialize clears it.
    /// </summary>
    bool m_Finished = true;
    float m_PathOnePercent = 0f;
    float m_RealOnePercent = 0f;
    float m_Distortion = 0f;
    float m_NewPercentPosition = 0f;
    float m_PathLength = 0f;
    float m_RealPercentToMove;

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        if (!string.IsNullOrEmpty(m_InitializeSkillName))
            abnames.Add(m_InitializeSkillName);
    }

    protected override void Start()
    {
        base.Start();

        // The shown code never changes the index from 0, so the first listed path is used; with no
        // names the path stays an empty array.
        if (0 < m_PathNames.Count)
            m_CurrentPathDatas = iTweenPath.GetPath(m_PathNames[m_CurrentPathIndex]);
    }

    public override IEnumerator WaitForUpdatingByGimmickTurn()
    {
        Initialize();
        GoDirectSkill(m_InitializeSkillName, false, false);
        // Polls once per frame, and the loop ends when Update sets m_Finished after the head
        // passes the end of the path.
        while (!m_Finished)
            yield return new WaitForEndOfFrame();
        yield break;
    }

    void Initialize()
    {
        m_Finished = false;
        m_NewPercentPosition = 0f;
        m_PathLength = iTween.PathLength(m_CurrentPathDatas);
        // Expected length of a 0.1 span of path fraction if points were spaced evenly by distance;
        // Update compares it with the measured span.
        m_RealOnePercent = m_PathLength * 0.1f;
    }

    void Update()
    {
        base.Update();

        if (!m_Finished)
        {
            // Straight-line length of the next 0.1 of path fraction from the current position;
            // where points are bunched together, this span is shorter than m_RealOnePercent.
            m_PathOnePercent = Vector3.Distance(iTween.PointOnPath(m_CurrentPathDatas, m_NewPercentPosition), iTween.PointOnPath(m_CurrentPathDatas, m_NewPercentPosition + 0.1f));
            m_Distortion = m_RealOnePercent / m_PathOnePercent;
            // Example: path length 100, m_Speed 20 and a 0.02 s frame give 0.004 of the path; if
            // the next span measures 5 instead of 10, the distortion of 2 makes the step 0.008, so
            // the speed in world units stays near m_Speed.
            m_RealPercentToMove = m_Speed * Time.deltaTime / m_PathLength;
            m_NewPercentPosition += m_RealPercentToMove * m_Distortion;
            iTween.PutOnPath(myGameObject, m_CurrentPathDatas, m_NewPercentPosition);

            // Faces the point 0.01 ahead on the path, so the object points along its direction of
            // travel.
            Vector3 lookAtPosition = iTween.PointOnPath(m_CurrentPathDatas, m_NewPercentPosition + 0.01f);
            myGameObject.transform.LookAt(lookAtPosition);

            for (int i = 0; i < m_Coasters.Count; i++)
            {
                // Each coaster trails one more m_KeepDistanceValue behind the previous one: with
                // the head at 0.5 and a value of 0.01, coasters sit at 0.49, 0.48 and so on, and
                // they are held at 0 until the head has moved far enough.
                float currentPosition = m_NewPercentPosition - m_KeepDistanceValue * (i + 1);
                if (currentPosition < 0.0f)
                    currentPosition = 0f;

                iTween.PutOnPath(m_Coasters[i], m_CurrentPathDatas, currentPosition);
                lookAtPosition = iTween.PointOnPath(m_CurrentPathDatas, currentPosition + 0.01f);
                m_Coasters[i].LookAt(lookAtPosition);
            }

            // The comparison is strictly greater than 1, so on the finishing frame everything has
            // already been placed at a fraction above 1.
            if (1f < m_NewPercentPosition)
                m_Finished = true;
        }
    }

    protected override void editorSetup()
    {
        base.editorSetup();

        // Both lists are rebuilt from scratch from active objects only, in the order
        // GetComponentsInChildren returns them.
        m_PathNames.Clear();
        iTweenPath[] paths = gameObject.GetComponentsInChildren<iTweenPath>(false);
        if (paths != null)
        {
            foreach (iTweenPath path in paths)
            {
                m_PathNames.Add(path.pathName);
            }
        }

        m_Coasters.Clear();
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>(false);
        if (trans != null)
        {
            foreach (Transform tran in trans)
            {
                // Only transforms named exactly Coaster, found under an object named exactly
                // Coasters, are collected.
                if (tran.name.Equals("Coasters"))
                {
                    Transform[] coasters = tran.GetComponentsInChildren<Transform>(false);
                    if (coasters != null)
                    {
                        foreach (Transform coaster in coasters)
                        {
                            if (!coaster.name.Equals("Coaster"))
                                continue;

                            m_Coasters.Add(coaster);
                        }
                    }
                }
            }
        }
    }

    public void WaitForUpdatingByGimmickTurnForEditor()
    {
        // Start runs first so the path points are loaded before Initialize measures them.
        Start();
        StartCoroutine(WaitForUpdatingByGimmickTurn());
    }
}
