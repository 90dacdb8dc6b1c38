/*
 * Shows a set of hidden objects and, in fade-out mode, fades a target mesh's materials away when
 * the gimmick dies, then deactivates the target. Start records each material's shader and hides
 * the extra objects. ExecControl swaps every material to fadeShader and starts one alpha coroutine
 * per material. ResetControl stops those coroutines, hides the objects again, and restores white
 * colour plus the recorded shaders.
 */
using UnityEngine;
using System.Collections;

public class BriterenStageGimmickBattleController : GoeGimmickBattleController3
{
	public enum ControlType
	{
		Default,
		FadeOut,
	}
	[HideInInspector]public GameObject	targetObject;
	[HideInInspector]public	ControlType	controlType;
	public Shader		fadeShader;
	public GameObject[]	initInvisibleObjects;
	Shader[]			defaultShaders;
	
	public string	propartyName	=	"_Color";
	public float	fadeTime		=	1.0f;
	public float	fadeStartTime	=	0.5f;

	protected override void Start()
	{
		base.Start ();
		Init ();
	}
	
	void Init()
	{
		// Outside play mode nothing is recorded. Without a target or a MeshRenderer, the extra
		// objects are not hidden here either, because the return comes before DispObjects.
		if( Application.isPlaying == false )	{	return;	}
		if( targetObject == null )	{	return;	}

		MeshRenderer	targetRenderer	=	targetObject.GetComponent<MeshRenderer>();
		if( targetRenderer == null )	{	return;	}
		
		// Saved shaders are matched to materials by index, and ResetFade refuses to restore them
		// if the material count later differs.
		defaultShaders	=	new Shader[ targetRenderer.materials.Length ];
		for( int i=0; i<targetRenderer.materials.Length; i++ )
		{
			defaultShaders[i]	=	targetRenderer.materials[i].shader;
		}

		DispObjects( false );
	}
	
	public override void SetGimmickDead()
	{
		base.SetGimmickDead();
		
		// In Default mode nothing happens on death, so only a direct ExecControl call shows the
		// objects.
		if( controlType == ControlType.FadeOut )
		{
			ExecControl();
		}
	}
	
	public void ExecControl()
	{
		DispObjects( true );
		
		switch( controlType )
		{
		case ControlType.FadeOut:	ExecFade();	break;
		}
	}
	
	void ExecFade()
	{
		if( targetObject == null )	{	return;	}

		MeshRenderer	targetRenderer	=	targetObject.GetComponent<MeshRenderer>();
		if( targetRenderer == null )	{	return;	}
		
		for( int i=0; i<targetRenderer.materials.Length; i++ )
		{
			targetRenderer.materials[i].shader	=	fadeShader;
			// Started by name so that ResetControl's StopCoroutine with the same name can stop
			// every running fade.
			StartCoroutine( "FadeMatelialAlpha", targetRenderer.materials[i] );
		}
	}
	
	IEnumerator FadeMatelialAlpha( Material mat )
	{
		if( mat == null ) yield break;

		yield return new WaitForSeconds( fadeStartTime );
		
        float endTime	=	Time.time + fadeTime;
		Color color		=	mat.GetColor( propartyName );
		
        while( Time.time < endTime ) 
		{
			// Alpha drops by deltaTime/fadeTime each frame, about 1.0 over fadeTime. For example,
			// fadeTime 1 at 50 fps lowers it by 0.02 per frame.
			color.a	-=	( 1.0f / fadeTime ) * Time.deltaTime;
			mat.SetColor( propartyName, color );
			
			yield return new WaitForEndOfFrame();
		}
		
		// Each material's coroutine reaches this point, so the target is deactivated once per
		// material, all around the same time.
		if( targetObject )
		{
			targetObject.SetActive( false );
		}
    }
	
	public void ResetControl()
	{
		StopCoroutine( "FadeMatelialAlpha" );
		DispObjects( false );
		
		switch( controlType )
		{
		case ControlType.FadeOut:	ResetFade();	break;
		}
	}
	
	void ResetFade()
	{
		if( targetObject == null )	{	return;	}

		MeshRenderer	targetRenderer	=	targetObject.GetComponent<MeshRenderer>();
		if( targetRenderer == null )	{	return;	}
		if( defaultShaders == null )	{	return;	}
		if( defaultShaders.Length != targetRenderer.materials.Length )	{	return;	}
		
		for( int i=0; i<targetRenderer.materials.Length; i++ )
		{
			// White resets alpha to 1, so a later fade starts from fully opaque.
			targetRenderer.materials[i].SetColor( propartyName, Color.white );
			targetRenderer.materials[i].shader	=	defaultShaders[i];
		}
	}
	
	void DispObjects( bool sw )
	{
		if( initInvisibleObjects == null )	{	return;	}

		for( int i=0; i<initInvisibleObjects.Length; ++i )
		{
			GameObject	obj	=	initInvisibleObjects[i];
			if( obj )
			{
				obj.SetActive( sw );
			}
		}
	}
}
