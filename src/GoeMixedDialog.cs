/*
 * Drives a confirmation dialog for the mixing screen through a START, END and EXIT cycle whose
 * per-type steps are chosen by its Type. setTween(true) opens it: the choice flags reset, the
 * object is shown, children get the rotation message, and colliders stay off while the start tween
 * runs. When that tween finishes, StartTweenExit sets the scene's back button and enables the
 * colliders. TapOK or TapCancel records the choice and calls setTween(false), which runs the END
 * step and plays the end tween. EndTweenExit then runs EXIT, which closes the target window with
 * the choice, and hides the object.
 */
using UnityEngine;
public class GoeMixedDialog : MonoBehaviour {
		/// <summary>
		/// Phase passed to stateExec; NONE has no per-type step.
		/// </summary>
		public enum State {
				NONE,
				START,
				END,
				EXIT,
		}
		/// <summary>
		/// Selects which target window the per-type steps act on; with NONE only the shared show,
		/// hide and collider work happens.
		/// </summary>
		public enum Type {
				// タイプの種類
				NONE,

				MIXED_CHECK,
				MIXED_CHECK_DAISEIKOU,
		}
		public GoeMixedDialog.Type type;	// 種類
		public GoeMixedDialog.State state;	// 状態
		/// <summary>
		/// Set to this GameObject in Awake and used both for show/hide and as the tween event
		/// receiver.
		/// </summary>
		public GameObject myObject;
		// ーーー各ダイアログ
		public GoeMixedCheck goeMixedCheck;
		public GoeMixedScene goeMixedScene;
		public GoeMixedCheckDaiseikouWindow goeMixedCheckDaiseikouWindow;
		// ーーー各ダイアログ
		public UILabel TitleText;
		public UILabel Text;

		public UILabel OKButtonText;
		public UILabel CancellButtonText;

		public TweenPosition tweenPositonStart;
		public TweenPosition tweenPositonEnd;

		public GoeUtilCollider goeUtilCollider;

		/// <summary>
		/// Choice flags read by the END and EXIT steps; both are cleared on each opening, so with
		/// neither set EXIT passes false like a cancel.
		/// </summary>
		public bool ok;
		public bool cancel;

		public Transform objectRoot;

		/// <summary>
		/// Z written by setPosZ at START: PosZDefault for MIXED_CHECK, PosZDaiseikou for
		/// MIXED_CHECK_DAISEIKOU.
		/// </summary>
		public float PosZDefault = -4100f;
		public float PosZDaiseikou = -4500f;

		// Use this for initialization
		void Awake() {
				// The dialog starts hidden with colliders off, so nothing is tappable until
				// setTween(true) and its start tween finish.
				this.type = Type.NONE;
				this.state = State.NONE;
				this.myObject = this.gameObject;
				setActive( false );
				setAllCollider( false );
				ok = false;
				cancel = false;
		}
		public void TapOK() {
			// While the scene's tap wait is active the tap is ignored, so one tap can't start the
			// close sequence twice.
			if (this.goeMixedScene.WaitTapAction == true) {
				return;
			}
			ok = true;
			if (this.goeMixedScene != null) {
				this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.NONE );
			}
			setTween( false );
			// Only OK starts the scene's tap wait, here 0.51 seconds; Cancel does not.
			this.goeMixedScene.StartWaitTapAction(0.51f);
		}
		public void TapCancel() {
			if (this.goeMixedScene.WaitTapAction == true) {
				return;
			}
			cancel = true;
			if (this.goeMixedScene != null) {
				this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.NONE );
			}
			setTween( false );
		}

		public void setTitleText(int textid) {
		    setTextBase(this.TitleText, textid);
		}

		public void setText(int textid) {
		    setTextBase(this.Text, textid);
		}

		public void setOKText(int textid) {
		    setTextBase(this.OKButtonText, textid);
		}

		public void setCanelText(int textid) {
		    setTextBase(this.CancellButtonText, textid);
		}

		/// <summary>
		/// Replaces the label text with the localized string for textid from the data table; a
		/// missing label is skipped.
		/// </summary>
		private void setTextBase(UILabel label, int textid) {
		    if ( label == null ) {
		        return;
		    }
		    label.text = GoeDataTableManager.Instance.GetText(textid);
		}

		// ---------------
		public void setTween(bool sw) {
		    switch (sw) {
		    // Colliders go off first so no further taps reach the dialog while it closes.
		    case false:  // OFF
		        setAllCollider( false );
		        this.state = State.END;
		        stateExec(this.type, this.state );

		        if (this.tweenPositonEnd != null) {
		            this.tweenPositonEnd.eventReceiver = myObject;
		            // NGUI sends this method name to eventReceiver when the tween finishes, so
		            // EndTweenExit runs only after the end animation.
		            this.tweenPositonEnd.callWhenFinished = "EndTweenExit";
		            this.tweenPositonEnd.Reset();
		            this.tweenPositonEnd.Play(true);
		        }
		        break;

		    case true:  // ON
		        // Flags are cleared before START so a previous answer can't carry into this
		        // opening.
		        ok = false;
		        cancel = false;
		        setActive( true );
		        ChangeScreenRotation();
		        // Colliders stay off for the whole start tween and are enabled in StartTweenExit.
		        setAllCollider( false );
		        this.state = State.START;
		        stateExec(this.type, this.state );
		        if (this.tweenPositonStart != null) {
		            this.tweenPositonStart.eventReceiver = this.myObject;
		            this.tweenPositonStart.callWhenFinished = "StartTweenExit";
		            this.tweenPositonStart.Reset();
		            this.tweenPositonStart.Play(true);
		        }
		        break;
		    }
		}

		private void stateExec(Type _type, State _state) {
		    switch ( _state ) {
		    case State.START:
		        stateExecTypeStart( _type );
		        break;
		    case State.END:
		        stateExecTypeEnd( _type );
		        break;
		    case State.EXIT:
		        stateExecTypeExit( _type );
		        break;
		    }
		}

		private void stateExecTypeStart(Type _type) {
		    switch ( _type ) {
		    case Type.MIXED_CHECK:
		        if ( this.goeMixedCheck != null ) {
		            this.goeMixedCheck.UpdateThirdMask( true );
		            // setPosZ runs before the start tween plays, so the tween's from and to
		            // already hold the new depth.
		            setPosZ( PosZDefault );
		        }
		        break;
		    case Type.MIXED_CHECK_DAISEIKOU:
		        if ( this.goeMixedCheckDaiseikouWindow != null ) {
		            this.goeMixedCheckDaiseikouWindow.Mask( true );
		            setPosZ( PosZDaiseikou );
		        }
		        break;
		    }
		}

		private void stateExecTypeEnd(Type _type) {
		    switch ( _type ) {
		    case Type.MIXED_CHECK:
		        if ( this.goeMixedCheck != null ) {
		            this.goeMixedCheck.UpdateThirdMask( false, true );
		        }
		        break;
		    case Type.MIXED_CHECK_DAISEIKOU:
		        if ( this.goeMixedCheckDaiseikouWindow != null ) {
		            this.goeMixedCheckDaiseikouWindow.Mask( false );
		            // For MIXED_CHECK_DAISEIKOU an OK closes the window here at END, before the
		            // end tween, which is why the EXIT step does nothing on ok for this type.
		            if (ok ) {
		                this.goeMixedCheckDaiseikouWindow.DialogClose( true );
		            }
		        }
		        break;
		    }
		}

		private void stateExecTypeExit(Type _type) {
		    switch ( _type ) {
		    case Type.MIXED_CHECK: {
		        if ( this.goeMixedCheck != null ) {
		            // For MIXED_CHECK the result is passed at EXIT: true only for OK; cancel and
		            // neither flag both pass false.
		            if ( ok ) {
		                this.goeMixedCheck.DialogClose( true );
		            } else if ( cancel ) {
		                this.goeMixedCheck.DialogClose( false );
		            } else {
		                this.goeMixedCheck.DialogClose( false );
		            }
		            if ( this.goeMixedScene != null ) {
		                // EXIT clears the scene and target references, so they have to be assigned
		                // again before this Type is used again.
		                this.goeMixedScene = null;
		            }
		            this.goeMixedCheck = null;
		        }
		    }
		    break;
		    case Type.MIXED_CHECK_DAISEIKOU: {
		        if ( this.goeMixedCheckDaiseikouWindow != null ) {
		            if ( ok ) {
		            } else if ( cancel ) {
		                this.goeMixedCheckDaiseikouWindow.DialogClose( false );

		            } else {
		                this.goeMixedCheckDaiseikouWindow.DialogClose( false );
		            }
		            if ( this.goeMixedScene != null ) {
		                this.goeMixedScene = null;
		            }
		            this.goeMixedCheckDaiseikouWindow = null;
		        }
		    }
		    break;
		    }
		}

		/// <summary>
		/// Called by NGUI when the start tween finishes: the back button gets the state matching
		/// the Type, then colliders are enabled.
		/// </summary>
		public void StartTweenExit() {
		    switch (type) {
		    case Type.MIXED_CHECK:
		        if (this.goeMixedScene != null) {
		            this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.MIXED_CHECK_DIALOG );
		        }
		        break;
		    case Type.MIXED_CHECK_DAISEIKOU:
		        if (this.goeMixedScene != null) {
		            this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.MIXED_CHECK_DAISEIKOU_KOUKA_DIALOG );
		        }
		        break;
		    }
		    this.setAllCollider( true );
		}

		public void EndTweenExit() {
		    // Runs after the end tween; the object is hidden only after EXIT has closed the target
		    // window.
		    this.state = State.EXIT;
		    this.stateExec(this.type, this.state );
		    this.setActive( false );
		}
		// ---------------
		public void setAllCollider(bool sw) {
		    if (this.goeUtilCollider != null) {
		        this.goeUtilCollider.SetAllEnabled( sw );
		    }
		}

		public void setActive(bool sw) {
		    if (this.myObject != null) {
		        this.myObject.SetActive( sw );
		    }
		}

		public void setPosZ(float z) {
		    // Only z is replaced, on the root and on both tweens' from and to, so the animated
		    // positions keep the same depth; x and y are kept as they were.
		    Vector3 v = Vector3.zero;
		    if (this.objectRoot != null) {
		        v = this.objectRoot.localPosition;
		        v.z = z;
		        this.objectRoot.localPosition = v;
		    }
		    if (this.tweenPositonStart != null) {
		        v = this.tweenPositonStart.from;
		        v.z = z;
		        this.tweenPositonStart.from = v;

		        v = this.tweenPositonStart.to;
		        v.z = z;
		        this.tweenPositonStart.to = v;
		    }
		    if (this.tweenPositonEnd != null) {
		        v = this.tweenPositonEnd.from;
		        v.z = z;
		        this.tweenPositonEnd.from = v;

		        v = this.tweenPositonEnd.to;
		        v.z = z;
		        this.tweenPositonEnd.to = v;
		    }
		}

		/// <summary>
		/// 画面回転を行う
		/// </summary>
		private void ChangeScreenRotation() {
		    // 子オブジェクトに通知する
		    BroadcastMessage( "ChangeScreenRotationStretch", this.gameObject, SendMessageOptions.DontRequireReceiver );
		}

}
