/*
 * On Start, shows the lens flare object that matches the manager's battle rank and hides the other
 * two; ChangeLensFlare can be called again to switch.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenLensFlareChanger")]
public class BriterenLensFlareChanger: MonoBehaviour {

	public GameObject	normalLensFlare;
	public GameObject	technicalLensFlare;
	public GameObject	ultimateLensFlare;

	void Awake() {
	}

	// Use this for initialization
	void Start() {
		// With no manager instance, all three objects keep their scene state.
		if( NorvaLixManager.Instance ) {
			ChangeLensFlare( NorvaLixManager.Instance.GetBattleRankType() );
		}
	}

	/// <summary>
	/// Any rank other than Normal or Technical falls to the default and shows the ultimate flare.
	/// </summary>
	public void ChangeLensFlare( NorvaLix.BattleRankType rankType ) {
		switch ( rankType ) {
			case NorvaLix.BattleRankType.Normal:
				dispLensFlare( normalLensFlare, true );
				dispLensFlare( technicalLensFlare, false );
				dispLensFlare( ultimateLensFlare, false );
				break;
			case NorvaLix.BattleRankType.Technical:
				dispLensFlare( normalLensFlare, false );
				dispLensFlare( technicalLensFlare, true );
				dispLensFlare( ultimateLensFlare, false );
				break;
			default:
				dispLensFlare( normalLensFlare, false );
				dispLensFlare( technicalLensFlare, false );
				dispLensFlare( ultimateLensFlare, true );
				break;
		}
	}

	private void dispLensFlare( LensFlare lens, bool sw ) {
		if( lens ) {
			lens.enabled	= sw;
		}
	}
	/// <summary>
	/// Null fields are skipped. Otherwise the whole hierarchy is activated or deactivated, and the
	/// root's LensFlare component, if any, is toggled to match.
	/// </summary>
	private void dispLensFlare( GameObject lens, bool sw ) {
		if( lens ) {
			lens.SetActiveRecursively( sw );
			LensFlare	lf	= lens.GetComponent<LensFlare>();
			dispLensFlare( lf, sw );
		}

	}

}
