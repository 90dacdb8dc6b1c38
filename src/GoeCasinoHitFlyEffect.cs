/*
 * Launches a particle-like object from a random spot near its parent's origin after a random
 * delay. Update moves it along a ballistic arc under constant gravity and grows its scale
 * linearly. The object deactivates itself once it falls below a height threshold. Init must be
 * called first, because it records the base scale that Play restores.
 */
using UnityEngine;

public class GoeCasinoHitFlyEffect : MonoBehaviour {
	public GameObject drawObject;
	
	public Vector2 StartPointFactor = new Vector2(50.0f, 20.0f);
	
	public Vector2 DirectionMin = new Vector2(-700.0f, 500.0f);
	public Vector2 DirectionMax = new Vector2(700.0f, 1200.0f);
	
	public float scaleFactor = 0.2f;
	
	public float gravity = 3000f;
	
	/// <summary>
	/// Local y below which the object turns itself off.
	/// </summary>
	public float disableHight = -1500.0f;
	
	public float delayRange = 2.0f;
	public bool isDebugStartPlay = false;
	
	/// <summary>
	/// Current velocity in local units per second; gravity lowers its y every frame.
	/// </summary>
	Vector2 vecPower;
	
	Vector3 startScale;
	float startTime;
	
	void Start()
	{
		if(isDebugStartPlay)
		{
			Init();
			Play();
		}
	}
	
	public void Init()
	{
		startScale = this.transform.localScale;
		// Deactivating stops Update from running until Play reactivates the object.
		this.gameObject.SetActive(false);
		drawObject.SetActive(false);
	}
	
	public void Play()
	{
		this.gameObject.SetActive(true);
		// The visible part stays hidden until the random delay has passed.
		drawObject.SetActive(false);
		
		// Draw Start Position
		float spX = UnityEngine.Random.Range(-StartPointFactor.x, StartPointFactor.x);
		float spY = UnityEngine.Random.Range(-StartPointFactor.y, StartPointFactor.y);
		this.transform.localPosition = new Vector3(spX, spY, 0.0f);
		
		// Draw Scale
		this.transform.localScale = new Vector3(startScale.x, startScale.y, startScale.z);
		
		// Draw Power
		float powerX = UnityEngine.Random.Range(DirectionMin.x, DirectionMax.x);
		float powerY = UnityEngine.Random.Range(DirectionMin.y, DirectionMax.y);
		vecPower = new Vector2(powerX, powerY);
		
		// Spreads launch times evenly across 0 to delayRange seconds.
		startTime = Time.time + UnityEngine.Random.Range(0.0f, delayRange);
	}
	
	void Update()
	{
		if (startTime > Time.time)
		{
			return;
		}
		
		if (false == drawObject.activeSelf )
		{
			drawObject.SetActive(true);
		}
		
		Vector3 pos =  this.transform.localPosition;
		pos.x += vecPower.x*Time.deltaTime;
		pos.y += vecPower.y*Time.deltaTime;
		
		this.transform.localPosition = pos;
		
		// gravity
		vecPower.y -= gravity*Time.deltaTime;
		
		//scale factor
		Vector3 scale =  this.transform.localScale;
		// Growth is linear: each second adds scaleFactor times the base scale, so 0.2 adds 20% per
		// second.
		scale += startScale*scaleFactor*Time.deltaTime;
		this.transform.localScale = scale;
		
		if (disableHight > pos.y)
		{
			this.gameObject.SetActive(false);
		}
		
	}
}
