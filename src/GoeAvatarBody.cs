/*
 * Caches an avatar's child transforms, colliders, renderers, weak points and marker points, and
 * runs bulk operations over them. editorSetup fills the arrays from the child hierarchy, and Awake
 * indexes the serialized transforms by name for GetNode. The other methods loop the cached arrays
 * to set layers, toggle colliders, find or disable weak points, swap materials, set shader
 * properties and tint colours. Particle stops search the children again on every call.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/GoeAvatarBody")]
[ExecuteInEditMode]
public class GoeAvatarBody : MonoBehaviour {

  [SerializeField]
  private Transform[] myTransforms;

  /// <summary>
  /// Filled by editorSetup; slots owned by a weak point or the target point are set to null rather
  /// than removed, so the collider loops skip them.
  /// </summary>
  public Collider[] myColliders;

  public Renderer[] myRenderers;
  public BriterenAvatarTargetPoint myTargetPoint;
  public GoeAvatarNamePoint myNamePoint;
  public BriterenAvatarWeakPoint[] myWeakPoints;

  [SerializeField]
  public Animation myAnimation;

  /// <summary>
  /// Built in Awake from myTransforms keyed by GameObject name; when two transforms share a name,
  /// the later one in the array wins.
  /// </summary>
  public Dictionary<string, Transform> name2trans = new Dictionary<string, Transform>();

  //-----------------------------------------------------------
  protected virtual void Awake() {
    foreach(var t in myTransforms) {
      name2trans[t.name] = t;
    }
  }

  protected virtual void Update() {
  }

  //-----------------------------------------------------------
  //UnityEditorから呼び出す
  protected virtual void editorSetup() {
    myAnimation = GetComponent<Animation>();
    // GetComponentsInChildren also returns this object's own component, so the root transform is
    // cached and reachable by name too.
    myTransforms = GetComponentsInChildren<Transform>();
    myWeakPoints = GetComponentsInChildren<BriterenAvatarWeakPoint>();
    myColliders = GetComponentsInChildren<Collider>();
    // The continue only avoids a second lookup once the slot is already cleared.
    for(int i=0; i < myColliders.Length; ++i) {
      Collider c = myColliders[i];
      if (c.GetComponent<BriterenAvatarWeakPoint>()){
        myColliders[i] = null;
        continue;
      }
      if (c.GetComponent<BriterenAvatarTargetPoint>()){
        myColliders[i] = null;
      }
    }
    myRenderers = GetComponentsInChildren<Renderer>();
    myTargetPoint = GetComponentInChildren<BriterenAvatarTargetPoint>();
    myNamePoint = GetComponentInChildren<GoeAvatarNamePoint>();
  }

  /// <summary>
  /// Returns null for a null or empty name and for any name not in the map, which stays empty until
  /// Awake has run.
  /// </summary>
  public Transform GetNode(string nodename) {
    if (string.IsNullOrEmpty(nodename)) {
      return null;
    }
    if (name2trans.ContainsKey(nodename)) {
      return name2trans[nodename];
    }
    return null;
  }

  //-----------------------------------------------------------
  //衝突コールバックが欲しいかどうか
  public void SetColliderLayer(int setlayer) {
    // Unity's implicit bool test skips both the null slots and destroyed colliders.
    if (myColliders != null) {
      for (int i = 0; i < myColliders.Length; i++) {
        Collider col = myColliders[i];
        if (col) {
          col.gameObject.layer = setlayer;
        }
      }
    }
  }

  public void SetColliderEnable(bool sw) {
    if (myColliders != null) {
      for (int i = 0; i < myColliders.Length; i++) {
        Collider col = myColliders[i];
        if (col) {
          col.enabled = sw;
        }
      }
    }
  }

  public void SetRendererLayer(int setlayer) {
    if (myRenderers != null) {
      for (int i = 0; i < myRenderers.Length; i++) {
        Renderer ren = myRenderers[i];
        ren.gameObject.layer = setlayer;
      }
    }
  }


  /// <summary>
  /// Matches by reference against each weak point's myCollider and returns the first match in array
  /// order.
  /// </summary>
  public BriterenAvatarWeakPoint GetWeakPoint(Collider col) {
    if (col == null) return null;

    if (myWeakPoints != null) {
      for (int i = 0; i < myWeakPoints.Length; ++i) {
        BriterenAvatarWeakPoint point = myWeakPoints[i];

        if (point && point.myCollider == col) {
          return point;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Among active points, a WeakDamagePoint beats a NormalDamagePoint whatever the distance;
  /// otherwise the closer one wins. Distance ignores x. For example, a normal point at 1 seen first
  /// is replaced by a weak point at 5, and a later normal point at 0.5 is then skipped. Returns
  /// null when no point is active.
  /// </summary>
  public BriterenAvatarWeakPoint GetNearWeakPoint(Vector3 pos) {
    if (myWeakPoints != null) {
      BriterenAvatarWeakPoint near = null;
      float frange = 100000.0f;
      for (int i = 0; i < myWeakPoints.Length; ++i) {
        BriterenAvatarWeakPoint point = myWeakPoints[i];

        if (point && point.gameObject.active) {
          Vector3 to = point.myTransform.position - pos;
          to.x = 0.0f;
          float fdist = to.magnitude;
          if (near != null) {
            if (near.pointType == NorvaLix.PointType.NormalDamagePoint &&
                point.pointType == NorvaLix.PointType.WeakDamagePoint) {
              near = point;
              frange = fdist;
            } else if (near.pointType == NorvaLix.PointType.WeakDamagePoint &&
                       point.pointType == NorvaLix.PointType.NormalDamagePoint) {
              continue;
            } else if (fdist < frange) {
              near = point;
              frange = fdist;
            }
          } else {
            near = point;
            frange = fdist;
          }
        }
      }
      return near;
    }
    return null;
  }

  /// <summary>
  /// Deactivates every weak point whose damagePartsTarget matches, which removes it from
  /// GetNearWeakPoint and GetWeakPointList.
  /// </summary>
  public void InactiveWeakPoint(NorvaLix.PartsType ptype) {
    if (myWeakPoints != null) {
      for (int i = 0; i < myWeakPoints.Length; ++i) {
        BriterenAvatarWeakPoint point = myWeakPoints[i];

        if (point && point.damagePartsTarget == ptype) {
          if(point.gameObject!=null)
            point.gameObject.SetActive(false);
        }
      }
    }
  }

  /// <summary>
  /// Returns null instead of an empty list when no weak point is active; otherwise it returns a new
  /// list on each call.
  /// </summary>
  public List<BriterenAvatarWeakPoint> GetWeakPointList() {
    if (myWeakPoints != null) {
      List<BriterenAvatarWeakPoint> points = new List<BriterenAvatarWeakPoint>();

      for (int i = 0; i < myWeakPoints.Length; ++i) {
        BriterenAvatarWeakPoint point = myWeakPoints[i];

        if (point != null && point.gameObject.active) {
          points.Add(point);
        }
      }

      if (points.Count == 0) {
        return null;
      }

      return points;
    }

    return null;
  }

  #region Material
  public void ChangeMaterial(Material newMaterial) {
    for (int i = 0; i < myRenderers.Length; ++i) {
      Renderer rend = myRenderers[i];
      if (rend) {
        rend.material = newMaterial;
      }
    }
  }

  /// <summary>
  /// A null material or an index outside the array is ignored; the index follows the order
  /// editorSetup collected the renderers in.
  /// </summary>
  public void ChangeMaterial(Material newMaterial, int rIndex) {
    if (newMaterial == null) return;

    if (0 <= rIndex && rIndex < myRenderers.Length) {
      Renderer rend = myRenderers[rIndex];

      if (rend) {
        rend.material = newMaterial;
      }
    }
  }

  /// <summary>
  /// Only materials that declare the matching shader property are written. Reading rend.materials
  /// gives the renderer its own material instances, so shared assets stay unchanged.
  /// </summary>
  public void SetEdgeSize(float edgeRatio, Color elsaColor, bool force) {
    for (int i = 0; i < myRenderers.Length; ++i) {
      Renderer rend = myRenderers[i];
      if (rend) {
        foreach (Material material in rend.materials) {
          if (material.HasProperty("_EdgeRatio")) {
            material.SetFloat("_EdgeRatio", edgeRatio);
          }
          if (material.HasProperty("_ElsaMariaEdgeColor2")) {
            material.SetColor("_ElsaMariaEdgeColor2", elsaColor);
          }


        }
      }
    }
  }
  #endregion Material


  /// <summary>
  /// Takes the largest axis of all renderer world bounds, with 1 as the floor: sizes (0.5, 2.3,
  /// 0.8) and (1.1, 0.4, 0.2) give 2.3, and an avatar under 1 on every axis gives 1.
  /// </summary>
  public float GetModelSize() {
    float fsize = 1.0f;
    for (int i = 0; i < myRenderers.Length; ++i) {
      Renderer rend = myRenderers[i];
      if (rend) {
        fsize = Mathf.Max(rend.bounds.size.x, fsize);
        fsize = Mathf.Max(rend.bounds.size.y, fsize);
        fsize = Mathf.Max(rend.bounds.size.z, fsize);
      }
    }
    return fsize;
  }

  #region COLOR
  /// <summary>
  /// Tints every material, then asks GoeAvatarManager for a shader based on the current shader name
  /// and alpha, and switches only when a different one comes back. With changeEnabled, an alpha of
  /// 0.005 hides the renderer and 0.5 shows it again.
  /// </summary>
  public virtual void SetColor(Color col, bool changeEnabled = true) {
    if (myRenderers != null) {
      for (int i = 0; i < myRenderers.Length; ++i) {
        Renderer rend = myRenderers[i];
        if (rend.materials != null) {
          for (int j = 0; j < rend.materials.Length; ++j) {
            Material mat = rend.materials[j];

            if (mat == null) continue;

            mat.color = col;
            Shader avatarShader = GoeAvatarManager.Instance.GetAvatarShader(mat.shader.name, col.a);
            if (avatarShader && mat.shader != avatarShader) {
              mat.shader = avatarShader;
            }
          }
        }

        if (changeEnabled) {
          bool renderEnble = col.a >= 0.01f;
          if (rend.enabled != renderEnble) {
            rend.enabled = renderEnble;
          }
        }
      }
    }
  }
  #endregion COLOR

  virtual public void StopBodyParticle() {
    BriterenAvatarParticleScaling[] scalings = GetComponentsInChildren<BriterenAvatarParticleScaling>();
    if (scalings != null) {
      for (int i = 0; i < scalings.Length; ++i) {
        scalings[i].Stop();
      }
    }
  }
  /// <summary>
  /// Same child search as StopBodyParticle, but each scaler gets EmissonOff instead of Stop.
  /// </summary>
  virtual public void EmissonOffBodyParticle() {
    BriterenAvatarParticleScaling[] scalings = GetComponentsInChildren<BriterenAvatarParticleScaling>();
    if (scalings != null) {
      for (int i = 0; i < scalings.Length; ++i) {
        scalings[i].EmissonOff();
      }
    }
  }

}
