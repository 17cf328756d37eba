/*
 * Shows a Spine character's animation (targetAnim) with a named bounding box (targetBounds)
 * centred on this object. Refresh rebuilds the skeleton and follower and hides the skeleton with a
 * clear colour. Update then calls ResetPosition every frame until the follower's collider exists.
 * ResetPosition scales through an optional SpineScaler, moves the skeleton and reveals it.
 */
using UnityEngine;

public class SpineSnapper : MonoBehaviour
{
    public SkeletonAnimation spineAnim;
    public BoundingBoxFollower follower;
    public string targetBounds = "HeadBounds";
    public string targetAnim = "headshot";

    private bool positioned = false;

    void Update()
    {
        if (follower == null || positioned)
            return;

        ResetPosition();
    }

    /// <summary>
    /// The spineAnim parameter is a skeleton name, while this.spineAnim is the field.
    /// </summary>
    public void Refresh(string spineAnim, string skin)
    {
        this.spineAnim.gameObject.SetActive(false);

        SkeletonDataAsset skelAsset = Singleton<PartyFactory>.Instance.GetSkeleton(spineAnim);
        this.spineAnim.skeletonDataAsset = skelAsset;

        if (skelAsset.GetSkeletonData(true).FindSkin(skin) != null)
        {
            this.spineAnim.initialSkinName = skin;
        }
        else if (skelAsset.GetSkeletonData(true).FindSkin("player") != null)
        {
            this.spineAnim.initialSkinName = "player";
        }
        else
        {
            this.spineAnim.initialSkinName = "default";
        }

        this.spineAnim.Reset();

        this.spineAnim.state.SetAnimation(0, targetAnim, true);

        // Replaces the previous follower so that only the new target slot drives the bounds.
        if (follower != null)
            Destroy(follower);

        follower = this.spineAnim.gameObject.AddComponent<BoundingBoxFollower>();
        follower.slotName = targetBounds;

        this.spineAnim.gameObject.SetActive(true);
        this.spineAnim.skeleton.SetColor(Color.clear);
        this.positioned = false;
    }

    public void ResetPosition()
    {
        if (follower.CurrentCollider == null)
            return;

        SpineScaler ss = GetComponent<SpineScaler>();

        if (ss != null)
            ss.UpdateScale(spineAnim, GameObject.Find("SpineUICamera").GetComponent<Camera>());

        Bounds b = follower.CurrentCollider.bounds;

        // Offset from the box centre to this object's position. Adding it to the skeleton centres
        // the box here.
        float x = transform.position.x - b.center.x;
        float y = transform.position.y - b.center.y;

        spineAnim.transform.position += new Vector3(x, y, 0);

        spineAnim.skeleton.SetColor(Color.white);

        this.positioned = true;
    }
}
