// Stand-in for the Unity engine's Camera: no drawing; it holds its settings and does the projection maths
// between world, viewport and screen points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>The part of the screen the camera covers, in viewport units.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Width over height: the covered screen part's, unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                float h = rect.height * Screen.height;
                return h > 0f ? rect.width * Screen.width / h : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>The first enabled camera on an active object (this stand-in has no tags).</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                return all.Length > 0 ? all[0] : null;
            }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get { return World.AllComponents<Camera>().FindAll(c => c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        /// <summary>Half the view's height and width at distance 1 (perspective) or in world units (orthographic).</summary>
        void HalfExtents(out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            halfW = halfH * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            float scale = orthographic ? 1f : (Math.Abs(local.z) > 1E-12f ? local.z : 1E-12f);
            return new Vector3(local.x / (scale * halfW) * 0.5f + 0.5f, local.y / (scale * halfH) * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            float scale = orthographic ? 1f : position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW * scale, (position.y - 0.5f) * 2f * halfH * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = rect;
            float w = r.width * Screen.width, h = r.height * Screen.height;
            return new Vector3((position.x - r.x * Screen.width) / w, (position.y - r.y * Screen.height) / h, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>Drawing is not done; the replacement shader is only kept.</summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { m_Replacement = shader; }
        public void ResetReplacementShader() { m_Replacement = null; }

        Shader m_Replacement;
    }
}
