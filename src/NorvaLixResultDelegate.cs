/// <summary>
/// リザルト演出の通知: a cut-in has closed.
/// </summary>
public delegate void ClosedCutInDelegate();

/// <summary>
/// A flying icon reached its target.
/// </summary>
public delegate void EffectHitMessage(ST_BATTLE_RESULT_EFFECT_HIT_DATA data);

/// <summary>
/// Every item has been taken.
/// </summary>
public delegate void GetAllMessage();
