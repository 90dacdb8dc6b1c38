/// <summary>
/// 当たり判定レイヤー: 19 is hit by nothing (NorvaLixController2.SetColliderHit), 25 holds
/// the units out of play, which only the skills aimed at the dead hit (BriterenSkillLayerTarget.deadOnly).
/// </summary>
public enum LayerType
{
	AllVisible = 19,
	Invisible = 25,
}
