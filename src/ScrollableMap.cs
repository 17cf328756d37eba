/*
 * Lets the player drag a map under a camera and pick pins by clicking. On each press Update
 * raycasts from the pointer: a hit on the map's own box collider starts a drag, and hits on
 * unlocked pins mark them selected. While the button is held, each frame moves the map by the
 * pointer's world-space motion, but only if CheckBounds accepts that motion. Pin lock states are
 * refreshed on Start and whenever the object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollableMap : MonoBehaviour
{
    public Camera mapCamera;
    public MissionsPanel missionPanel;
    public GameObject raidMarker;
    public GameObject raidCompleteMarker;
    public GameObject raidLatestMarker;
    public List<MapPin> pins;
    [HideInInspector]
    public bool dragMode;
    [HideInInspector]
    public bool pressed;
    [HideInInspector]
    public bool disableInput;

    private BoxCollider boxCollider;
    /// <summary>
    /// World-space pointer position at the press or at the last applied move; for one step in
    /// Update it also holds the move vector.
    /// </summary>
    private Vector2 delta;

    // Use this for initialization
	void Start ()
	{
	    disableInput = false;
        delta = Vector2.zero;
        pressed = false;
        boxCollider = GetComponent<BoxCollider>();
        UpdatePins();
	}

    void OnEnable()
    {
        UpdatePins();
    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (disableInput)
	        return;

        if (Input.GetMouseButtonDown(0) && !UICamera.isOverUI)
        {
            Ray ray = mapCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray);

            // Every hit is handled, so one click can start a drag and also select a pin.
            for (int i = 0; i < hits.Length; ++i)
            {
                if (hits[i].collider == boxCollider)
                {
                    pressed = true;
                    delta = (Vector2)mapCamera.ScreenToWorldPoint(Input.mousePosition);
                }
                else
                {
                    MapPin pin = hits[i].collider.gameObject.GetComponent<MapPin>();

                    if (pin != null && !pin.missionData.locked)
                    {
                        pin.selected = true;
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            dragMode = false;
            pressed = false;
        }

        if (pressed)
        {
            Vector2 mousePos = (Vector2)mapCamera.ScreenToWorldPoint(Input.mousePosition);

            // Measured in world units from delta. Once set, dragMode stays true until the button
            // is released.
            if (Vector3.Distance(mousePos, delta) > 0.5f)
            {
                dragMode = true;
            }

            if (CheckBounds(mousePos))
            {
                // Example: delta (1,1) and pointer (1.3,0.8) give a move of (0.3,-0.2), and delta
                // then becomes the pointer. If the move is refused, delta keeps the old point.
                delta = mousePos - delta;
                transform.localPosition += (Vector3)delta;
                delta = mousePos;
            }
        }
	}

    /// <summary>
    /// Projects the collider's corners into viewport space. If an edge has come inside the view
    /// (top below 1, bottom above 0, left above 0, right below 1), only motion that pulls that edge
    /// back out is allowed. Edges are checked top, bottom, left, right, and each judges the move on
    /// its own axis only.
    /// </summary>
    public bool CheckBounds(Vector2 mousePos)
    {
        Bounds col = boxCollider.bounds;

        Vector3 tl = new Vector3(col.min.x, col.max.y, 0f);
        Vector3 tr = new Vector3(col.max.x, col.max.y, 0f);
        Vector3 bl = new Vector3(col.min.x, col.min.y, 0f);
        Vector3 br = new Vector3(col.max.x, col.min.y, 0f);

        Vector3 tlVP = mapCamera.WorldToViewportPoint(tl);
        Vector3 trVP = mapCamera.WorldToViewportPoint(tr);
        Vector3 blVP = mapCamera.WorldToViewportPoint(bl);
        Vector3 brVP = mapCamera.WorldToViewportPoint(br);

        Vector2 moveDelta = mousePos - delta;
        
        // out of bounds
        if (tlVP.y <= 1f || trVP.y <= 1f)
            return moveDelta.y > 0f;

        if (blVP.y >= 0f || brVP.y >= 0f)
            return moveDelta.y < 0f;

        if (tlVP.x >= 0f || blVP.x >= 0f)
            return moveDelta.x < 0f;

        if (trVP.x <= 1f || brVP.x <= 1f)
            return moveDelta.x > 0f;

        return true;
    }

    public void CenterToPos(Vector3 pos)
    {
        // Viewport (0.5, 0.4) is the horizontal centre, 40% up. Example: that point at world (0,0)
        // and pos (3,2) shifts the map by (-3,-2).
        Vector3 centerWorldPos = mapCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.4f, 0f));
        Vector3 offset = new Vector3(pos.x - centerWorldPos.x, pos.y - centerWorldPos.y, 0f);
        
        this.transform.position -= offset;
    }

    public void UpdatePins()
    {
        for (int t = 0; t < pins.Count; ++t)
        {
            pins[t].UpdateLockState();
        }
    }
}
