/*
 * Tracks whether the pointer is over the spawn area while a piece is dragged and stores the answer
 * in the manager's isSlotOverSpawnZone flag. Each frame during a drag it takes the rect's world
 * corners and runs a point-in-quad test on the mouse position.
 */
using UnityEngine;
using PrivaVex;
using PrivaVex.Managers;

public class SortMinigameSpawnZone : MonoBehaviour
{
    private SortMinigame _manager;

    private ControlsManager _controlsManager;

    protected float _rotationZ = 0;

    internal void Init(SortMinigame manager)
    {
        _manager = manager;
        // Looks up the controls manager once, as the source of the pointer position.
        _controlsManager = (ControlsManager)CoreCL.Instance.GetManager(typeof(ControlsManager));
    }

    void Update()
    {
        if (_manager == null) return;
        // Runs only while a piece is dragged; between drags the flag keeps its last value.
        if (_manager.draggingPiece != null && _controlsManager!= null)
        {
            var pos = _controlsManager.mousePosition;
            var isOver = IsOver(pos, GetComponent<RectTransform>());
            _manager.isSlotOverSpawnZone = isOver;
        }
    }

    bool IsOver(Vector3 point, RectTransform rect)
    {
        var corners = new Vector3[4];
        // Unity fills the corners clockwise from bottom-left: bottom-left, top-left, top-right,
        // bottom-right.
        rect.GetWorldCorners(corners);
        var result = IsPointInPolygon4(corners, point);
        // Outline and ray are drawn only when the point is inside; they show in the Scene view.
        if (!result) return result;
        
        Debug.DrawRay(rect.anchoredPosition3D, point, result ? Color.green : Color.blue);
        Debug.DrawLine(corners[0], corners[1]);
        Debug.DrawLine(corners[1], corners[2]);
        Debug.DrawLine(corners[2], corners[3]);
        Debug.DrawLine(corners[3], corners[0]);
        return result;
    }

    public bool IsPointInPolygon4(Vector3[] polygon, Vector3 testPoint)
    {
        // The branch is chosen by _rotationZ, not the rect's actual rotation. At 0 the corners are
        // axis-aligned: x must lie strictly between bottom-left and bottom-right, y between
        // bottom-left and top-left, so points on an edge count as outside.
        if (_rotationZ == 0)
            return polygon[0].x < testPoint.x
                   && polygon[3].x > testPoint.x
                   && polygon[0].y < testPoint.y
                   && polygon[1].y > testPoint.y;
        // At 180 the corner order is turned around: corner 2 is the world bottom-left, 1 the
        // bottom-right and 3 the top-left.
        if (_rotationZ == 180)
            return polygon[2].x < testPoint.x
                   && polygon[1].x > testPoint.x
                   && polygon[2].y < testPoint.y
                   && polygon[3].y > testPoint.y;
        // Any other angle uses even–odd ray casting: an edge straddling the point's y counts as
        // crossed when its x at that y lies right of the point, and each crossing flips the
        // result. A point inside a convex quad crosses one edge, giving true.
        bool result = false;
        int j = polygon.Length - 1;
        for (int i = 0; i < polygon.Length; i++)
        {
            if ((polygon[i].y < testPoint.y && polygon[j].y >= testPoint.y) ||
                (polygon[j].y < testPoint.y && polygon[i].y >= testPoint.y))
            {
                // Only edges whose ends lie on opposite sides of testPoint.y get here, so the y
                // difference in the divisor is never zero.
                if (
                    polygon[i].x + (testPoint.y - polygon[i].y) / (polygon[j].y - polygon[i].y) *
                    (polygon[j].x - polygon[i].x) > testPoint.x)
                {
                    result = !result;
                }
            }

            j = i;
        }

        return result;
    }
}
