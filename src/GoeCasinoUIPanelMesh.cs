//----------------------------------------------v----------------------v--
// UIPanelをmeshで描画させるためのクラス
// GoeWindowObject系のウィンドウで使用する⾊を半透明にするための回避策
// 元々は別⽤途で使⽤していたものですが、半透明にしたいだけなので汎⽤性を考慮していません。
//--------------------------------------------------------------------

using UnityEngine;

/// <summary>
/// Start also runs in the editor, so the quad is built while the scene is open there.
/// </summary>
[ExecuteInEditMode]
public class GoeCasinoUIPanelMesh : MonoBehaviour{
	// meshfilter and renderer components
	MeshFilter		meshFilter;
	MeshRenderer	meshRen;
	
	public Color	color = new Color(1,1,1,1);
	
	
	void Start()
	{
		UpdateMesh();
	}
	
	/// <summary>
	/// Finds or adds a MeshRenderer and a MeshFilter, then writes a 1 by 1 quad centred on the
	/// origin, with UVs spanning the full texture and every vertex tinted with color. Only Start
	/// calls this, so a later change to color does not alter the mesh.
	/// </summary>
	void UpdateMesh(){
		
		//コンポーネント
		if( meshRen == null ){
			meshRen = gameObject.GetComponent< MeshRenderer > ();
			if( meshRen == null ){
				meshRen = gameObject.AddComponent<MeshRenderer>();
			}
		}
		Mesh mesh;
		if( meshFilter==null ){
			meshFilter = gameObject.GetComponent< MeshFilter > ();
			if( meshFilter == null ){
				meshFilter = gameObject.AddComponent< MeshFilter >();
			}
			meshFilter.mesh = new Mesh();
			mesh = meshFilter.sharedMesh;
			mesh.name = "MeshFilter";
		}

		//メッシュ作成
		mesh = meshFilter.sharedMesh;
		if( mesh != null ){
			// 頂点の割り当て
			mesh.vertices = new Vector3[]{
				new Vector3(-0.5F, 0.5F, 0),
				new Vector3(0.5F, 0.5F, 0), 
				new Vector3(0.5F, - 0.5F, 0),
				new Vector3(-0.5F, - 0.5F, 0)
			};
			// 4つの頂点から2つの三⾓形ポリゴンを作る。
			mesh.triangles = new int[] {
				0, 1, 2,  //最初の三⾓形
				2, 3, 0 //2番⽬の三⾓形 (四⾓形)				
			};			// UV割り当て
			mesh.uv = new Vector2[]{
				new Vector2(0f, 1f),
				new Vector2(1f, 1f), 
				new Vector2(1f, 0f),
				new Vector2(0f, 0f)
			};
			mesh.colors = new Color[]{color,color,color,color};
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			mesh.Optimize();
		}
	}
	
	/// <summary>
	/// Reading Renderer.material gives this renderer its own material instance.
	/// </summary>
	public Material GetMaterial()
	{
		return this.GetComponent< Renderer >().material;
	}
}
