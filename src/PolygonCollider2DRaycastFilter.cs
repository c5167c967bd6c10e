/*
 * Limits UI raycast hits to the shape of a PolygonCollider2D on the same object. The screen point
 * is first mapped onto the rect's plane, and a point that cannot be mapped counts as a miss.
 */
using UnityEngine;

public class PolygonCollider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    private PolygonCollider2D myCollider;
    private RectTransform rectTransform;

    void Awake()
    {
        myCollider = GetComponent<PolygonCollider2D>();
        rectTransform = GetComponent<RectTransform>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        Vector3 worldPoint = Vector3.zero;
        bool worked = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPoint);

        if (worked)
        {
            worked = myCollider.OverlapPoint(worldPoint);
        }

        return worked;
    }
}
