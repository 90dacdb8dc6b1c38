/*
 * Each frame, optionally pushes overlayColor to the global shader property _OverlayCol, and when
 * the replase flag changes, switches nowCamera's replacement shader on (given a shader and
 * non-empty tag) or resets it.
 */
using UnityEngine;

public class GoeReplaseShader : MonoBehaviour {

  // 置換
  public Shader replaseShader;

  public string replaseTag;

  public bool replase = false;

  /// <summary>
  /// Holds the last applied state so the camera is only touched when replase flips.
  /// </summary>
  bool nowReplase = false;

  // 適応するカメラ
  public Camera nowCamera;

  // 共通カラー
  public bool isSetOverlayColor = false;

  public Color overlayColor = new Color(0.0f, 0.337f, 1.0f, 1.0f);


	void Awake() {

	}


	// Use this for initialization
	void Start () {

	}


	// Update is called once per frame
	void Update () {

    // Shader
    if( isSetOverlayColor == true ) {
      Shader.SetGlobalColor( "_OverlayCol", overlayColor);
    }

    // Replase
    if( nowReplase != replase ) {

      nowReplase = replase;

      if( nowReplase == true ) {
        Replase();
      }
      else {
        // 元に戻す
        nowCamera.ResetReplacementShader();
      }
    }
	}


  // 指定したStringで置き換え
  void Replase() {

    if( replaseShader != null && string.IsNullOrEmpty( replaseTag ) == false ) {
      nowCamera.SetReplacementShader( replaseShader, replaseTag );
    }
  }
}
