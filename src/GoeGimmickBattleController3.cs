/*
 * Extends the gimmick controller with an optional timed enemy search, a default collider layer
 * when the gimmick is shown, and damage reflection scaled by distance. Awake picks up a
 * GoeGimmickAttachData on the same object: its unbreakable flag sets mutekiFlag, and its rate and
 * rank levels feed GetDamageReflectRate. SetRankStatus stores the rank as a zero-based index,
 * which GetDamageReflectRate clamps into the level list. The distance table is parsed from the
 * text table on first use and then kept in two parallel arrays.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeGimmickBattleController3")]
public class GoeGimmickBattleController3 : GoeGimmickBattleController2
{
    [SerializeField]
    SearchData m_SearchData = new SearchData();

    [SerializeField, Header("GoeGimmickBattleController3")]
    bool m_IsColliderLayerDefault;

    GoeGimmickAttachData m_GimmickAttachData;
    int m_RankIndex;

    float[] m_DistancePoints;
    float[] m_DistanceRates;

    bool m_IsSpawnedGimmick;

    /// <summary>
    /// Time.time of the last timed search; because it starts at 0, the first search waits until
    /// Time.time reaches the interval.
    /// </summary>
    float m_SearchLastTime;

    public bool IsSpawnedGimmick
    {
        get { return this.m_IsSpawnedGimmick; }
        set { this.m_IsSpawnedGimmick = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        this.m_GimmickAttachData = GetComponent<GoeGimmickAttachData>();

        if (this.m_GimmickAttachData != null)
        {
            if (this.m_GimmickAttachData.Unbreakable)
                this.mutekiFlag = true;
        }
    }

    protected override void updateEnemySearch()
    {
        if (!this.m_SearchData.IsEnabled)
            return;

        if (nowMode != NorvaLix.CharaMode.Standby)
            return;

        // An interval of 0 or less searches on every call; with an interval of 2, searches happen
        // at most once every 2 seconds.
        if (0f < this.m_SearchData.SearchIntervalTime)
        {
            if (Time.time - this.m_SearchLastTime < this.m_SearchData.SearchIntervalTime)
                return;

            this.m_SearchLastTime = Time.time;
        }

        this.isTargetPos = this.searchTargetPoint(this.m_SearchData.IsSearchingFarTarget, this.m_SearchData.TargetUnitType, out this.targetPos, out this.targetR, out this.targetDist, out this.targetId);
    }

    public override void SetDisplay(bool sw, bool linkcollider)
    {
        base.SetDisplay(sw, linkcollider);

        // Only showing resets the layer; hiding leaves the avatar colliders as they are.
        if (this.m_IsColliderLayerDefault)
        {
            if (sw)
            {
                if (this.myAvatar != null)
                    myAvatar.SetColliderLayer(0);
            }
        }
    }

    public override void SetRankStatus(int rank)
    {
        base.SetRankStatus(rank);
        // Ranks count from 1, so rank 1 maps to the first entry of DamageReflectLevels.
        this.m_RankIndex = rank - 1;
    }

    protected override float GetDamageReflectRate(NorvaLixController2 assailantBC)
    {
        // Without GoeGimmickAttachData, the method returns the full rate of 1.
        float reflectRate = 1f;
        if (this.m_GimmickAttachData != null)
        {
            float rate = this.m_GimmickAttachData.DamageReflectRate;
            if (rate <= 0.0f)
                return 0f;

            // Parsed once per instance: groups are split by $, each group is point:percent, and
            // the percent is scaled by 0.01. For example, 10:50$30:100 gives points 10 and 30 with
            // rates 0.5 and 1.0.
            if (this.m_DistancePoints == null || this.m_DistanceRates == null)
            {
                string powerForDist = GoeDataTableManager.Instance.GetText(GoeEnemyBattleController2.DISTANCE_POINTS_ID);
                if (string.IsNullOrEmpty(powerForDist))
                {
                    Debug.LogError("テキストスタートアップテーブルにデータがありません");
                    return 0f;
                }

                string[] dataGroupArray = powerForDist.Split('$');

                string[] dataItemArray;
                int point = 0;
                int rawRate = 0;

                this.m_DistancePoints = new float[dataGroupArray.Length];
                this.m_DistanceRates = new float[dataGroupArray.Length];

                for (int i = 0; i < dataGroupArray.Length; i++)
                {
                    dataItemArray = dataGroupArray[i].Split(':');
                    if (!int.TryParse(dataItemArray[0], out point))
                    {
                        Debug.LogError("数値でないデータが入力されています");
                        return 0f;
                    }

                    if (!int.TryParse(dataItemArray[1], out rawRate))
                    {
                        Debug.LogError("数値でないデータが入力されています");
                        return 0f;
                    }

                    this.m_DistancePoints[i] = point;
                    this.m_DistanceRates[i] = rawRate * 0.01f;
                }
            }

            var reflectLevels = this.m_GimmickAttachData.DamageReflectLevels;
            if (reflectLevels.Count <= 0)
                return 0f;

            // A rank index out of range is clamped to the first or last level, and the clamped
            // value is written back to the field.
            if (this.m_RankIndex < 0)
                this.m_RankIndex = 0;

            if (this.m_RankIndex >= reflectLevels.Count)
                this.m_RankIndex = reflectLevels.Count - 1;

            if (reflectLevels[this.m_RankIndex] <= 0)
                return 0f;

            // Example: a rate of 0.0016 times level 3 gives 0.0048 before distance scaling.
            reflectRate = rate * reflectLevels[this.m_RankIndex];

            Vector3 assailantTargetingPoint;
            float assailantTargetingRadius;
            this.GetTargetPointAndRadius(out assailantTargetingPoint, out assailantTargetingRadius);
            // X is zeroed on both points, so the distance is measured in the Y-Z plane only.
            assailantTargetingPoint.x = 0f;

            Vector3 defenceTargetingPoint;
            float defenceTargetingRadius;
            assailantBC.GetTargetPointAndRadius(out defenceTargetingPoint, out defenceTargetingRadius);
            defenceTargetingPoint.x = 0f;

            float dist = Vector3.Distance(assailantTargetingPoint, defenceTargetingPoint);
            float powerRate = 0f;

            // Gap between the two targeting spheres, never below 1.
            dist = Mathf.Max(dist - (assailantTargetingRadius + defenceTargetingRadius), 1f);
            // Takes the rate of the last point that the distance exceeds, which relies on the
            // points being in ascending order. With points 10 and 30 and rates 0.5 and 1.0, a gap
            // of 20 gives 0.5, a gap of 40 gives 1.0, and a gap of 5 leaves 0, so nothing is
            // reflected.
            for (int i = 0; i < this.m_DistancePoints.Length; i++)
            {
                if (dist > this.m_DistancePoints[i])
                {
                    powerRate = this.m_DistanceRates[i];
                }
                else
                {
                    break;
                }
            }

            reflectRate *= powerRate;
        }

        return reflectRate;
    }

    /// <summary>
    /// Inspector settings for updateEnemySearch: whether it runs, near or far targeting, the target
    /// unit type, and the minimum seconds between searches.
    /// </summary>
    [System.Serializable]
    class SearchData
    {
        [SerializeField]
        bool m_IsEnabled;
        [SerializeField]
        bool m_IsSearchingFarTarget;
        [SerializeField]
        NorvaLix.UnitType m_TargetUnitType;
        [SerializeField]
        float m_SearchIntervalTime = 2f;

        public bool IsEnabled
        {
            get { return this.m_IsEnabled; }
        }

        public bool IsSearchingFarTarget
        {
            get { return this.m_IsSearchingFarTarget; }
        }

        public NorvaLix.UnitType TargetUnitType
        {
            get { return this.m_TargetUnitType; }
        }

        public float SearchIntervalTime
        {
            get { return this.m_SearchIntervalTime; }
        }
    }
}
