/*
 * Rescales a Spine character so that the longer side of its bounding-box collider matches the same
 * side of the baseBounds widget. If both sides are equal, width is used.
 */
using UnityEngine;

public class SpineScaler : MonoBehaviour
{
    public UIWidget baseBounds;

    public void UpdateScale(SkeletonAnimation spineAnim, Camera targetCamera)
    {
        BoundingBoxFollower follower = spineAnim.GetComponent<BoundingBoxFollower>();
        Bounds b = follower.CurrentCollider.bounds;

        float xRange = b.max.x - b.min.x;
        float yRange = b.max.y - b.min.y;

        float targetedSpineRange;
        float targetBaseBoundsRange;

        if (yRange > xRange)
        {
            targetedSpineRange = (b.max.y - b.min.y);
            // NGUI worldCorners run bottom-left, top-left, top-right, bottom-right, so [1]-[0] is
            // the height and [2]-[1] the width.
            targetBaseBoundsRange = (baseBounds.worldCorners[1].y - baseBounds.worldCorners[0].y);
        }
        else
        {
            targetedSpineRange = (b.max.x - b.min.x);
            targetBaseBoundsRange = (baseBounds.worldCorners[2].x - baseBounds.worldCorners[1].x);
        }

        // Example: box height 4 and widget height 2 give 0.5, turning scale (2,2,1) into (1,1,1).
        // z is then pinned to 1.
        float spineScale = targetBaseBoundsRange / targetedSpineRange;
        Vector3 newSpineScale = spineAnim.transform.localScale * spineScale;
        newSpineScale.z = 1;
       
        spineAnim.transform.localScale = newSpineScale;
    }
}
