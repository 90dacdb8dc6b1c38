/*
 * Drives named shader properties on one renderer's material from animation curves over time. While
 * autoPlay is on, each frame advances one shared clock, and for every enabled entry the curves are
 * sampled at that time and the result is pushed to the material by name. Float entries use only
 * the X curve, and vector entries use all four.
 */
using UnityEngine;

using System;

// 擬似多重プロパティ
[AddComponentMenu("ZenviTia/Utility/Graphics/BriterenMaterialProxyProperty")]
public class BriterenMaterialProxyProperty : MonoBehaviour {

	public enum PropertyType
	{
		FloatProperty,
		VectorProperty
	};

	[Serializable]
	public class ProxyProperty
	{
		public string propertyName;
		public PropertyType propertyType;
		
		public Vector4	propertyValue;
		
		public AnimationCurve	XvalueCurve;
		public AnimationCurve	YvalueCurve;
		public AnimationCurve	ZvalueCurve;
		public AnimationCurve	WvalueCurve;
		
		public bool enabled = true;
	};

	public Renderer	targetRenderer;
	public ProxyProperty[]	proxyPropertys;

	/// <summary>
	/// Grows by Time.deltaTime only while autoPlay lets UpdateProperty run, and nothing here resets
	/// it, so every entry is sampled on one ever-growing timeline.
	/// </summary>
	private float elapseTime = 0.0f;

	public bool autoPlay = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( autoPlay )
		{
			UpdateProperty();
		}
	}

	private void UpdateProperty()
	{
		elapseTime += Time.deltaTime;
		
		if( targetRenderer != null &&
			proxyPropertys != null && proxyPropertys.Length > 0 )
		{
			for( int iProp = 0; iProp < proxyPropertys.Length; iProp++ )
			{
				ProxyProperty prop = proxyPropertys[iProp];
				
				if( !prop.enabled )
					continue;
				
				if( prop.propertyType == PropertyType.FloatProperty )
				{
					// The sampled value is written back into propertyValue, so the inspector shows
					// the last value sent.
					prop.propertyValue.x = prop.XvalueCurve.Evaluate( elapseTime );
					
					targetRenderer.material.SetFloat( prop.propertyName, prop.propertyValue.x );
				}
				else if( prop.propertyType == PropertyType.VectorProperty )
				{
					prop.propertyValue.x = prop.XvalueCurve.Evaluate( elapseTime );
					prop.propertyValue.y = prop.YvalueCurve.Evaluate( elapseTime );
					prop.propertyValue.z = prop.ZvalueCurve.Evaluate( elapseTime );
					prop.propertyValue.w = prop.WvalueCurve.Evaluate( elapseTime );
					
					targetRenderer.material.SetVector( prop.propertyName, prop.propertyValue );	
				}
			}
		}
	}
}
