/*
 * Keeps a target canvas matching a source canvas's render mode, camera, sorting order, size,
 * scaler settings and transform. Start caches both RectTransforms and CanvasScalers, LateUpdate
 * then calls Mimic every frame while both canvases are set, and MimicToMain swaps in a new target,
 * re-caches the components and applies the copy at once. Mimic reads only the cached components,
 * so a target changed without MimicToMain keeps the earlier cached RectTransform and scaler.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasMimic : MonoBehaviour
{
    public Canvas sourceCanvas;
    public Canvas targetCanvas;

    private RectTransform targetRectTransform;
    private RectTransform sourceRectTransform;
    private CanvasScaler targetScaler;
    private CanvasScaler sourceScaler;
    public int sortingOrderOffset;
    public float worldPosOffset;

    void Start()
    {
        if (targetCanvas == null || sourceCanvas == null) return;

        targetRectTransform = targetCanvas.GetComponent<RectTransform>();
        sourceRectTransform = sourceCanvas.GetComponent<RectTransform>();
        targetScaler = targetCanvas.GetComponent<CanvasScaler>();
        sourceScaler = sourceCanvas.GetComponent<CanvasScaler>();
    }
    /// <summary>
    /// LateUpdate runs after every Update of the frame, so changes made to the source during Update
    /// are copied in the same frame.
    /// </summary>
    void LateUpdate()
    {
        if (targetCanvas == null || sourceCanvas == null) return;

        Mimic();
    }
    public void MimicToMain(Canvas _target)
    {
        targetCanvas = _target;
        if (targetCanvas == null || sourceCanvas == null) return;

        targetRectTransform = targetCanvas.GetComponent<RectTransform>();
        sourceRectTransform = sourceCanvas.GetComponent<RectTransform>();
        targetScaler = targetCanvas.GetComponent<CanvasScaler>();
        sourceScaler = sourceCanvas.GetComponent<CanvasScaler>();
        Mimic();
    }
    public void Mimic()
    {
        targetCanvas.renderMode = sourceCanvas.renderMode;
        targetCanvas.worldCamera = sourceCanvas.worldCamera;
        // For example, a source order of 5 with an offset of 2 gives the target order 7, so it
        // draws above the source.
        targetCanvas.sortingOrder = sourceCanvas.sortingOrder + sortingOrderOffset;

        targetRectTransform.sizeDelta = sourceRectTransform.sizeDelta;

        // Scaler settings are copied only when both canvases have a CanvasScaler; any other source
        // mode leaves the target scaler as it was.
        if (targetScaler != null && sourceScaler != null)
        {
            if (sourceScaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize)
            {
                targetScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                targetScaler.referenceResolution = sourceScaler.referenceResolution;
                targetScaler.matchWidthOrHeight = sourceScaler.matchWidthOrHeight;
                targetScaler.screenMatchMode = sourceScaler.screenMatchMode;
            }
            else if (sourceScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
            {
                targetScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                targetScaler.scaleFactor = sourceScaler.scaleFactor;
            }
        }

        // The target is pushed along the source's forward axis, e.g. a source at (0,0,0) facing +z
        // with offset 0.5 puts the target at (0,0,0.5).
        targetCanvas.transform.position = sourceCanvas.transform.position + sourceCanvas.transform.forward * worldPosOffset;
        targetCanvas.transform.rotation = sourceCanvas.transform.rotation;
        targetCanvas.transform.localScale = sourceCanvas.transform.localScale;
    }
}
