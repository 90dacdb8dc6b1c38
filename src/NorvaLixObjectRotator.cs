/*
 * Spins its object every frame by speed degrees per second around each local axis until StopRotate
 * is called. StartRotate resumes the rotation, and IsRotate reports the current state.
 */
using System;
using UnityEngine;

public class NorvaLixObjectRotator : MonoBehaviour {

    /// <summary>
    /// 回転速度
    /// </summary>
    public Vector3 speed = Vector3.zero;

    // 回転ストップ
    [NonSerialized]
    private bool isStop;

    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Update()
    {
        if (isStop)
        {
            return;
        }
        RotateObject();
    }

    /// <summary>
    /// 回転を開始する
    /// </summary>
    public void StartRotate()
    {
        isStop = false;
    }

    /// <summary>
    /// 回転を停止する
    /// </summary>
    public void StopRotate()
    {
        isStop = true;
    }

    /// <summary>
    /// 回転が実施しているかのフラグ取得
    /// </summary>
    /// <returns></returns>
    public bool IsRotate()
    {
        return !isStop;
    }

    /// <summary>
    /// 回転処理
    /// </summary>
    private void RotateObject()
    {
        // Scaling by frame time keeps the rate independent of frame rate: a y speed of 90 gives a
        // quarter turn per second.
        Vector3 s = speed * Time.deltaTime;
        myTransform.Rotate(s);
    }
}
