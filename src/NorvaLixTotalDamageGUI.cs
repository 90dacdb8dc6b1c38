/*
 * Declares the per-instance state for a total damage display: a label and position tween, a target
 * total and a displayed total with a start time, an icon renderer, a base offset, and character
 * and use-slot identifiers that only the class itself can set.
 */
using UnityEngine;

public class NorvaLixTotalDamageGUI : MonoBehaviour
{
    [SerializeField] private bool m_ForCharacter = false;

    private GameObject m_GameObject = null;
    private UILabel m_TotalDamageLabel = null;
    private TweenPosition m_TweenPosition = null;
    private Transform m_Transform = null;
    private long m_TotalDamage = 0L;
    private long m_NowTotalDamage = 0L;
    private float m_StartTime = 0.0f;
    private Renderer m_IconRenderer = null;

    /// <summary>
    /// Serialized duration in seconds, half a second by default, editable per instance in the
    /// Inspector.
    /// </summary>
    [SerializeField] private float m_CountUpTime = 0.5f;

    private Vector3 m_BaseOffsetPosition = Vector3.zero;
    public int CharacterId { get; private set; }
    public int UseIndex   { get; private set; }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void AddTotalDamage(NorvaLixController2 battleController, Vector3 position, long addDamage, int useIndex)
    {
    }

    public void HideDelay(float delayTime)
    {
    }

    private void OnFinishedByTween(UITweener uiTweener)
    {
    }

    private void Initialize()
    {
    }

    private void UpdateTotalDamageLabel()
    {
    }

    private string ConvertTotalDamageToString(long totalDamage)
    {
        return string.Empty;
    }
}
