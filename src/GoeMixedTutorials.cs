/*
 * Drives the item-mixing tutorial arrow. It decides whether the tutorial applies, tracks the
 * current step in TutorialsStep, and places an arrow using per-step type, position and scale
 * arrays chosen by screen orientation. setStep is the one place that moves the arrow and records
 * the step. AddStep, AutoStepMove, setMixedTutorials and ChangeScreenRotation all route through
 * it. isMixedTutorials gates each entry point, and once setMixedTutorials sets TutorialsFlag, the
 * tutorial stays active.
 */
using UnityEngine;

public class GoeMixedTutorials : MonoBehaviour {

    public int TutorialsItemID = 3978100;

    /// <summary>
    /// Set by setMixedTutorials. While true, isMixedTutorials returns true without rechecking user
    /// status, so a later setMixedTutorials call cannot clear it.
    /// </summary>
    private	bool	TutorialsFlag;

    public	int		TutorialsStep;
    public	int		TutorialsStepMax;

    public	GoeTutorialsArrow	Arrow;

    /// <summary>
    /// Indexed by step. The H arrays serve the horizontal screen and any unlisted orientation, and
    /// the V arrays serve vertical. A step is only shown when the type array and its matching
    /// position and scale arrays all cover that index.
    /// </summary>
    public	GoeTutorialsArrow.ARROW_TYPE[]	stepArrowTypeH;
    public	Vector3[]				stepArrowPosH;
    public	Vector3[]               stepArrowScaleH;

    public	GoeTutorialsArrow.ARROW_TYPE[]  stepArrowTypeV;
    public	Vector3[]				stepArrowPosV;
    public	Vector3[]               stepArrowScaleV;

    public	GameObject				ArrorRootObject;

    public	UISprite[]				stepClossSpirte;
    public	BoxCollider[]			stepClossButtonCollider;

    public bool isDebugTutorials = false;

    void Awake(){
        TutorialsFlag = false;

        TutorialsStep = 0;

        setActive( false );
    }

    /// <summary>
    /// If old_step matches the current step, the tutorial advances by one through AddStep.
    /// next_step only matters for the bound check and the zero case. For example, with current 2,
    /// old 2, next 4 and max 5, the step becomes 3. If old_step does not match, setStep re-applies
    /// next_step only when it already equals the current step.
    /// </summary>
    public void AutoStepMove(int old_step, int next_step)
    {
        if (!isMixedTutorials()) {
            return;
        }

        int now_step = TutorialsStep;

        if (old_step == TutorialsStep) {

            if (next_step >= TutorialsStepMax) {
                return;
            }

            now_step = next_step;

        } else {
            if (now_step != next_step) {
                return;
            }

            setStep(next_step);
            return;
        }

        switch (now_step)
        {
        case 0:
            setStep(0);
            break;

        default:
            AddStep();
            break;
        }
    }

    /// <summary>
    /// 所定のステップにする
    /// </summary>
    public	void	setStep(int step){
		if ( Arrow == null ) {
			return;
		}

		if( !isStepArrowActive( step ) ) {
			return;
		}

        // Activates the object on first use, so a step can be shown even after setActive(false).
        if( !this.gameObject.active ){
			setActive( true );
		}
        GoeTutorialsArrow.ARROW_TYPE arrow = GoeTutorialsArrow.ARROW_TYPE.LEFT;
		Vector3	pos = Vector3.zero;
        Vector3 scale = Vector3.one;

        switch (GoeSceneManager.Instance.ScreenAcpect)
        {
        case GoeSceneManager.SCREEN_ACPECT.HORIZONTAL:
        default:
            arrow   = stepArrowTypeH[ step ];
            pos     = stepArrowPosH[ step ];
            scale   = stepArrowScaleH[step];
            break;

        case GoeSceneManager.SCREEN_ACPECT.VERTICAL:
            arrow   = stepArrowTypeV[ step ];
            pos     = stepArrowPosV[ step ];
            scale = stepArrowScaleV[step];
            break;
        }

        if (ArrorRootObject != null)
        {
            ArrorRootObject.transform.localScale = scale;
        }

		Arrow.SetArrow( arrow, pos );

        // The step is recorded only after the arrow is placed. A step whose arrays are too short
        // leaves TutorialsStep unchanged.
        TutorialsStep = step;

        stepCloss( step );
    }

    /// <summary>
    /// Only turns matching sprites on and matching colliders off. Sprites are hidden again only by
    /// setActive(false), and nothing shown re-enables colliders.
    /// </summary>
    public	void	stepCloss(int step){
        
        int setid = 0;

        if ( stepClossSpirte != null && stepClossSpirte.Length > 0 ) {
            for ( int i = 0; i < stepClossSpirte.Length; ++i ) {
                UISprite spr = stepClossSpirte[ i ];

                if ( spr == null ) {
                    ++setid;
                    continue;
                }

                if ( step == setid ) {
                    if ( !spr.enabled ) {
                        spr.enabled = true;
                    }
                }
            }
        }

        setid = 0;
        if ( stepClossButtonCollider != null && stepClossButtonCollider.Length > 0 ) {
            for ( int i = 0; i < stepClossButtonCollider.Length; ++i ) {
                BoxCollider coll = stepClossButtonCollider[ i ];

                if ( coll == null ) {
                    ++setid;
                    continue;
                }

                if ( step == setid ) {
                    if ( coll.enabled ) {
                        coll.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 次のステップにする。最大値なら変わらない
    /// </summary>
    public	void	AddStep(){
		if ( isEndStep() ) {
			return;
		}

		// 現在のStepを次へ
		TutorialsStep++;

		// 現在のStepが最大ステップ以上
		if ( TutorialsStep >= TutorialsStepMax ) {
			TutorialsStep = TutorialsStepMax;
		}

		// 指定のStepへ変更
		setStep( TutorialsStep );
	}

	/// <summary>
	/// 現在、最大ステップか否か
	/// </summary>
	/// <returns><c>true</c>, if end step was ised, <c>false</c> otherwise.</returns>
	public	bool	isEndStep(){

        // An inactive tutorial counts as finished, so AddStep does nothing.
        if ( !isMixedTutorials() ) {
            return true;
        }

		if ( TutorialsStep >= TutorialsStepMax ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rejects negative steps, then checks the array lengths for the current orientation.
	/// </summary>
	private bool isStepArrowActive(int step)
	{
        if (!isMixedTutorials())
        {
            return false;
        }

		if ( step < 0 ) {
			return false;
		}

        switch (GoeSceneManager.Instance.ScreenAcpect)
        {
		case GoeSceneManager.SCREEN_ACPECT.HORIZONTAL:
        default:
            if (!listCheck(stepArrowTypeH, stepArrowPosH, step))
            {
                return false;
            }
            if (!listCheck(stepArrowTypeH, stepArrowScaleH, step))
            {
                return false;
            }
            break;

        case GoeSceneManager.SCREEN_ACPECT.VERTICAL:
            if (!listCheck(stepArrowTypeV, stepArrowPosV, step))
            {
                return false;
            }
            if (!listCheck(stepArrowTypeV, stepArrowScaleV, step))
            {
                return false;
            }
            break;
		}

		return true;
	}

    /// <summary>
    /// Both arrays must be non-null and longer than index. Negative indexes are rejected by the
    /// caller.
    /// </summary>
    bool listCheck(GoeTutorialsArrow.ARROW_TYPE[] type_list, Vector3[] list, int index)
    {
        if (type_list == null || type_list.Length <= 0 || index >= type_list.Length )
        {
            return false;
        }
        if (list == null || list.Length <= 0 || index >= list.Length)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables the arrow before deactivating, and on hide turns off every non-null step sprite.
    /// </summary>
    public void setActive(bool sw)
    {
        if (this.gameObject.active && sw == false && Arrow != null)
        {
            Arrow.DisabledArrow();
        }

        if (this.gameObject.active != sw)
        {
            this.gameObject.SetActive(sw);
        }

        if (sw == false && stepClossSpirte != null && stepClossSpirte.Length > 0)
        {
            for (int i = 0; i < stepClossSpirte.Length; ++i)
            {
                UISprite spr = stepClossSpirte[i];
                if (spr == null)
                {
                    continue;
                }
                if (spr.enabled)
                {
                    spr.enabled = false;
                }
            }
        }
    }

    public void setMixedTutorials()
	{
        if (isMixedTutorials()) {
		    TutorialsFlag = true;

            setActive( true );

            setStep( 0 );
        } else {
            TutorialsFlag = false;

            setActive( false );
        }
	}

	public	bool	isMixedTutorials(){
        if ( TutorialsFlag ) {
			return true;
		}

        // Active while the ItemMixed tutorial entry is 0 and the player's level has reached
        // ItemMixedLevel.
        if ( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.ItemMixed ) == 0 && GoeDynamicStatusManager.Instance.ItemMixedLevel <= GoeUserStatusManager.Instance.GetLevel() ) {
            return true;
        }

		return false;		
	}

    public bool isSameTutorialsItemID( int check_itemid )
    {
        if( this.TutorialsItemID != check_itemid )
        {
            return false;
        }

        return true;
    }

	public	void	ChangeScreenRotation(){
        if (!isMixedTutorials())
        {
			return;
		}
        // Re-applies the current step so setStep picks the arrow arrays for the new orientation.
        setStep( TutorialsStep );
    }
}
