using UnityEngine;

/// <summary>
/// The strategy (tips) page that the quest and old equipment screens hold.
/// </summary>
public class GoeStrategyScene : MonoBehaviour
{
}
