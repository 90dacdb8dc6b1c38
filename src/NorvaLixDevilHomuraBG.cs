/*
 * Extended-skill background that steps through a list of texture sets on its plane, flashing a
 * white overlay at each change. DispOn starts the sequencing coroutine after the base setup, and
 * DispOff stops it; the coroutine's waits pause during the linked skill's hit stop. updateBG
 * scales the object with the camera's orthographic size and slides it sideways as the camera moves
 * in depth. The flash fades through an iTween value tween whose callbacks are found by method
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 悪魔ホムラのEXスキル用BG
/// PlaneBackgroundPrefabの子供にして使用、表示制御は自力で行う
/// 呼び出し側は、NorvaLixUltimateBG参照で実行でいいと思います
/// </summary>
public class NorvaLixDevilHomuraBG : NorvaLixUltimateBG
{
    /// <summary>
    /// One step of the sequence: how long it is shown, plus the main and alpha textures with their
    /// tiling, offsets and mask colour.
    /// </summary>
    [Serializable]
    public class BgMaterialInfo
    {
        /// <summary>
        /// 表示時間
        /// </summary>
        public float dispTime;
        public Texture2D mainTexture;
        public Vector2 tiling;
        public Vector2 offset;
        public Texture2D alphaTexture;
        public Color alphaTextureMask;
        public Vector2 alphaTiling;
        public Vector2 alphaOffset;
    }
    public BgMaterialInfo[] bgMaterialInfos;

    private int bgInfoIndex;
    public Renderer flashPlaneRenderer;
    public float flashTime = 0.3f;
    public iTween.EaseType flashEaseType = iTween.EaseType.linear;
    public float flashStartAlpha = 1.0f;
    
    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        base.DispOn(time, sm, destroy);
        // Started by name so that DispOff can stop it by the same name.
        StartCoroutine("StartBgTexture");
    }
    public override void DispOff(bool destroy)
    {
        base.DispOff(destroy);
        StopCoroutine("StartBgTexture");
    }
    protected override void updateBG()
    {
        // parent is child camera object
        if (targetCamera == null)
        {
            return;
        }
        if (targetCameraTransform == null)
        {
            targetCameraTransform = targetCamera.transform;
            startZ = targetCameraTransform.position.z;
        }

        // 座標ーズ値から、ズーム値を求める
        float nowSize = targetCamera.orthographicSize;
        // The scale factor is 1 + (size / base - 1) * ratio. For example, size 30, base 20 and
        // ratio 0.5 give 1.25; at the base size the factor is exactly 1.
        float rate = nowSize / scalingBaseCameraSize;
        rate = rate - 1;
        float nowRate = rate * scalingRatio;
        nowRate = 1.0f + nowRate;

        // scl
        if (!Mathf.Approximately(nowScl.x, nowRate))
        {
            Vector3 nextScl = Vector3.one * nowRate;
            myTransform.localScale = nextScl;
            nowScl = nextScl;
        }

        // カメラーの移動量を求めて、スライド量を求める
        float nowMoveZ = startZ - targetCameraTransform.position.z;
        // 移動はスピードに変える必要がある
        float w = startPlaneX + (nowMoveZ * slidePlaneXSize);

        // The slide is startPlaneX plus the amount the camera's z has dropped below startZ, times
        // slidePlaneXSize. It is not clamped and is written every frame.
        Vector3 nextPos = myTransform.localPosition;
        nextPos.x = w;
        myTransform.localPosition = nextPos;
        nowPosX = w;
    }

    private IEnumerator StartBgTexture()
    {
        bgInfoIndex = 0;
        // Index 0 is shown at once, without a flash, so the plane has a texture during the initial
        // delay.
        SetBgTexture(bgInfoIndex);

        yield return StartCoroutine(Wait(dispOnInfo.planeAlphaDelayTime));

        if (bgMaterialInfos != null)
        {
            // After the delay, the sequence restarts from index 0 with a flash. Null entries are
            // skipped without waiting, and the last texture stays on the plane after the loop
            // ends.
            while (bgInfoIndex < bgMaterialInfos.Length)
            {
                var bgInfo = SetBgTexture(bgInfoIndex);
                if (bgInfo != null)
                {
                    Flash();
                    yield return StartCoroutine(Wait(bgInfo.dispTime));
                }
                bgInfoIndex++;
            }
        }
    }
    private BgMaterialInfo SetBgTexture(int index)
    {
        // Returns the entry even when planeRenderer is missing, so the timing still runs.
        // Out-of-range or null entries return null.
        if (bgMaterialInfos != null && index < bgMaterialInfos.Length)
        {
            var bgInfo = bgMaterialInfos[index];
            if (bgInfo != null)
            {
                if (planeRenderer != null)
                {
                    planeRenderer.materials[0].mainTexture = bgInfo.mainTexture;
                    planeRenderer.materials[0].mainTextureScale = bgInfo.tiling;
                    planeRenderer.materials[0].mainTextureOffset = bgInfo.offset;
                    // The alpha texture, mask, scale and offset go to the _AlphaTex and _AlphaMask
                    // shader properties of the first material.
                    planeRenderer.materials[0].SetTexture("_AlphaTex",bgInfo.alphaTexture);
                    planeRenderer.materials[0].SetColor("_AlphaMask",bgInfo.alphaTextureMask);
                    planeRenderer.materials[0].SetTextureScale("_AlphaTex", bgInfo.alphaTiling);
                    planeRenderer.materials[0].SetTextureOffset("_AlphaTex", bgInfo.alphaOffset);
                }

                return bgInfo;
            }
        }

        return null;
    }

    private void Flash()
    {
        // Stops a still-running flash tween first, so two fades never compete over the alpha.
        StopFlash();

        if (flashPlaneRenderer != null)
        {
            flashPlaneRenderer.enabled = true;
            flashPlaneRenderer.materials[0].color = new Color(1f, 1f, 1f, flashStartAlpha);
            // The onupdate and oncomplete keys name updateFlashAlpha and completeFlash, so
            // renaming those methods breaks the fade.
            iTween.ValueTo(gameObject, iTween.Hash("name", "flash", "from", flashStartAlpha, "to", 0.0f, "time", flashTime,
            "easetype", flashEaseType, "onupdate", "updateFlashAlpha", "oncomplete", "completeFlash"));
        }
    }
    private void updateFlashAlpha(float value)
    {
        flashPlaneRenderer.materials[0].color = new Color(1f, 1f, 1f, value);
    }
    private void completeFlash()
    {
        flashPlaneRenderer.enabled = false;
    }
    private void StopFlash()
    {
        iTween.StopByName(gameObject, "flash");
    }

    private IEnumerator Wait(float time)
    {
        // Yields before each check, so a positive time waits at least one frame and zero waits
        // none. Frames during hit stop do not reduce the remaining time.
        while (time > 0.0f)
        {
            yield return null;
            if (linkSkillManager != null)
            {
                if (linkSkillManager.IsHitStop() == true)
                {   // ヒットストップ中
                    continue;
                }
            }
            time -= Time.deltaTime;
        }
    }

}
