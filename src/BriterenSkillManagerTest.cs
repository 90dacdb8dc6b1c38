/*
 * Test harness that loads an avatar from its body and equipment asset names. On each button press
 * it resets the avatar's local transform and runs a named skill through the avatar's skill
 * manager, either as the main skill or in parallel.
 */
using UnityEngine;
public class BriterenSkillManagerTest : MonoBehaviour 
{
	public string	testSkillAssetName;
	public bool	isParallel = false;

	public BriterenAvatar	testAvatar = null;
	public string		bodyAssetName;
	public string[]		equipAssetNames;
	
	/// <summary>
	/// Captured in Start before the avatar loads, so every button press replays the skill from the
	/// same starting pose.
	/// </summary>
	private Vector3		initPos;
	private Quaternion	initRot;
	private Vector3		initScl;
	
	public int	maxFPS = 60;
	
	// Use this for initialization
	void Awake () 
	{
		if( maxFPS > 0 )
		{
		}
		
		// The patch list loads in Awake, ahead of the avatar load in Start.
		BriterenPatchManager.Instance.LoadPatchList();
	}
	
	// Use this for initialization
	void Start () 
	{
		if( testAvatar )
		{
			initPos = testAvatar.transform.localPosition;
			initRot = testAvatar.transform.localRotation;
			initScl = testAvatar.transform.localScale;
			
			testAvatar.LoadAvatar( bodyAssetName, equipAssetNames );
		}
	}
	
	void OnGUI()
	{
		if( GUI.Button( new Rect( 10, 100, 150, 100 ), "Exec Skill Test" ) )
		{
			testAvatar.transform.localPosition = initPos;
			testAvatar.transform.localRotation = initRot;
			testAvatar.transform.localScale = initScl;
			
			execSkill1();
		}
	}
	
	private void execSkill1()
	{
		if( testAvatar == null )
			return;
		
		BriterenSkillManager2	skillManager = testAvatar.GetSkillManager();
		if( isParallel )
			skillManager.ExecParallelAssetSkill( testSkillAssetName );
		else
			skillManager.ExecMainAssetSkill( testSkillAssetName );
	}
}
