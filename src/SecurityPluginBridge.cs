/*
 * Declares the native entry points that the security classes use, each imported by name from a
 * native library. OptimizeMesh and GetBrdfCoefficient hand back data through a pointer and a
 * length; callers copy it out and then release it with FreeData. The byte-array functions take a
 * buffer and its length, plus a key and its length.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/*
* SecurityPluginクラス
* DLLと連携関数のブリッジクラス
*/
public class SecurityPluginBridge : MonoBehaviour
{
    [DllImport ("kpFill",     EntryPoint = "Init")]
        public static extern void Init();
    /// <summary>
    /// Takes the pointer by ref and must be called only after the caller has finished copying from
    /// that buffer.
    /// </summary>
    [DllImport ("kpOptimize", EntryPoint = "FreeData")]
        public static extern void FreeData(ref System.IntPtr ptrData);
    [DllImport ("kpOptimize", EntryPoint = "OptimizeMesh")]
        public static extern void OptimizeMesh(int pwdLen, ref System.IntPtr ptrData, ref int dataLen);
    [DllImport ("kpMesh", EntryPoint = "CheckMeshNum")]
        public static extern void CheckMeshNum(byte[] str, int len, byte[] desIV, int desIVlen);
    [DllImport ("kpBone", EntryPoint = "CombineMesh")]
        public static extern void CombineMesh(byte[] str, int len, byte[] desIV, int desIVlen);
    [DllImport ("kpLight", EntryPoint = "IsLightHitArea")]
        public static extern uint IsLightHitArea(byte[] strText, byte[] strScum, int csumLen);
    [DllImport ("kpSubBrdf", EntryPoint = "GetBrdfCoefficient")]
        public static extern uint GetBrdfCoefficient(byte[] str, ref System.IntPtr ptrData, ref int dataLen );
}
