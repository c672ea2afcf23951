/*
 * Extension helpers for Transform and RectTransform. They map points using position and rotation
 * only, with scale ignored, search a hierarchy by name, and walk up the parent chain to find a
 * component or a Canvas. The screen helpers use GetCanvas to place UI elements in screen space and
 * to read their screen rectangles.
 */
using UnityEngine;

public static class TransformExtensions
{
    static public Vector3 TransformPointUnscaled(this Transform transform, Vector3 position)
    {
        // Determine the transformation matrix with a unit scale.
        var oTransformationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        // Unlike TransformPoint, scale is ignored: with position (1,0,0), no rotation and scale 2,
        // the point (1,0,0) maps to (2,0,0) rather than (3,0,0).
        return oTransformationMatrix.MultiplyPoint3x4(position);
    }

    static public Vector3 InverseTransformPointUnscaled(this Transform transform, Vector3 position)
    {
        // Determine the transformation matrix with a unit scale.
        var oTransformationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        // Invert the matrix.
        oTransformationMatrix = oTransformationMatrix.inverse;
        // This is the inverse of TransformPointUnscaled, so it undoes only position and rotation;
        // for example, (2,0,0) maps back to (1,0,0).
        return oTransformationMatrix.MultiplyPoint3x4(position);
    }

    /// <summary>
    /// Transform.Find checks the direct children first, then each child's subtree is searched depth
    /// first. The recursive calls leave includeRoot false because Find has already checked those
    /// children.
    /// </summary>
    static public Transform FindInHierarchy(this Transform transform, string name, bool includeRoot = false)
    {
        // An empty name never matches and returns null at once.
        if (name.Length == 0)
            return null;

        if (includeRoot && transform.name == name)
            return transform;

        var retVal = transform.Find(name);
        if (null != retVal)
            return retVal;

        foreach (Transform child in transform)
        {
            retVal = FindInHierarchy(child, name);
            if (null != retVal)
                return retVal;
        }

        return null;
    }

    /// <summary>
    /// Walks from this transform up through its parents and returns the first T it finds, which is
    /// the nearest one, or null if none is found.
    /// </summary>
    static public T GetRootComponent<T>(this Transform transform) where T : Component
    {
        T retVal = null;
        for (Transform parent = transform; null == retVal && null != parent; parent = parent.parent)
        {
            retVal = parent.GetComponent<T>();
        }
        return retVal;
    }

    /// <summary>
    /// The search starts at the parent, so a Canvas on this transform itself is skipped, and the
    /// nearest Canvas above it is returned.
    /// </summary>
    static public Canvas GetCanvas(this RectTransform transform)
    {
        Canvas retVal = null;
        for (Transform parent = transform.parent; null == retVal && null != parent; parent = parent.parent)
        {
            retVal = parent.GetComponent<Canvas>();
        }
        return retVal;
    }

    /// <summary>
    /// Returns Rect.zero and logs an error when no Canvas is found above the transform.
    /// </summary>
    static public Rect GetScreenRect(this RectTransform transform, Camera camera)
    {
        Rect rect = Rect.zero;

        Canvas canvas = transform.GetCanvas();
        if (null == canvas)
        {
            Debug.LogError("[TransformHelpers] GetRectInScreen: can't find canvas for current transform");
            return rect;
        }

        var unscaledRect = transform.rect;
        // The size is scaled only by localScale and the canvas scaleFactor; for example, a 100x50
        // rect with scale 1 and factor 2 gives 200x100.
        rect.size = Vector2.Scale(unscaledRect.size, transform.localScale * canvas.scaleFactor);
        // The rect's centre is moved to world space and then projected to screen pixels with the
        // given camera.
        rect.center = camera.WorldToScreenPoint(transform.TransformPoint(unscaledRect.center));
        return rect;
    }

    /// <summary>
    /// Projects the screen point onto the plane of the parent canvas and moves the transform to
    /// that world point; if no canvas is found, it logs an error and does nothing.
    /// </summary>
    static public void SetScreenPosition(this RectTransform transform, Vector3 screenPos, Camera camera)
    {
        Canvas canvas = transform.GetCanvas();
        if (null == canvas)
        {
            Debug.LogError("[TransformHelpers] SetWorldPointInCanvas: can't find canvas for current transform");
            return;
        }

        var canvasTransform = canvas.GetComponent<RectTransform>();
        Vector3 worldPoint;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(canvasTransform, screenPos, camera, out worldPoint);
        transform.position = worldPoint;
    }
}
