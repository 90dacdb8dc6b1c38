/*
 * Test harness that reacts to each touch-down reported by the input manager. It puts the battle
 * controller back at a fixed local pose and then makes it perform its hit skill.
 */
using UnityEngine;

public class NorvaLixControllerTest : MonoBehaviour 
{
	private BriterenAvatar	ava;
	public BriterenPlayerBattleController2  testBattleController = null;
	
	public int	maxFPS = 60;
	
	// Use this for initialization
	void Awake () 
	{
		BriterenPatchManager.Instance.LoadPatchList();
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// The handler is added here and removed in OnDisable, so a disabled component stops reacting
	/// to touches.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
	}
	
	private void inputTouchDownEvent( Vector2 pos )
	{
		testBattleController.transform.localPosition = new Vector3( 0, 0.7f, 0 );
		testBattleController.transform.localRotation = Quaternion.identity;
		testBattleController.transform.localScale = Vector3.one;
		
		execSkill1();
	}
	
	private void execSkill1()
	{
		testBattleController.GoHitSkill();
	}
}
