/// <summary>
/// Told when a result cut-in has closed.
/// </summary>
public delegate void ClosedCutInDelegate();
