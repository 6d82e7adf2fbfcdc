/*
 * Runs one pup's overlay: feed, pickup and drop buttons, a health meter and a name line. Other
 * code sets state each frame through the setters and PositionAbove. LateUpdate combines those
 * flags with the world map's GUI mode to show or hide each piece. GetOverlapWith and
 * ResolveConflictWith let a caller push overlapping overlays apart in GUI space. On desktop
 * platforms, showing the buttons unlocks the cursor and hiding them relocks it.
 */
using UnityEngine;

public class PuppyButtonHandler : MonoBehaviour {
    public VCButtonGuiTexture feedButton;
    public VCButtonGuiTexture pickupButton;
    public VCButtonGuiTexture dropButton;
    public GameObject healthMeterContainer;
    public GUITexture healthMeterBackground;
    public GUITexture healthMeterEmpty;
    public GUITexture healthMeter;
    public GUIText nameLine;
    public float nameLineHeightAlone;
    /// <summary>
    /// Used off the map; offsetOnMap is used while worldMap.doGUIStuff is set. The y part is
    /// subtracted from the smallest projected corner y, while x and z are added to the pup's
    /// projected position.
    /// </summary>
    public Vector3 offsetFromPupTop;
    /// <summary>
    /// In GUI units. A position closer than this to either side turns buttonsVisible off in
    /// SetPosition.
    /// </summary>
    public float minDistanceFromScreenSides;
    public Vector3 offsetOnMap;

    public bool applyScalingMultipliers = true;

    private WorldMap worldMap;
    private TogglePlayerName togglePlayerName;

    private bool inLookDirection;
    private bool closeEnough;
    private bool buttonsVisible;
    private bool carried;
    private bool feedable;
    /// <summary>
    /// Tracks whether this handler has unlocked the cursor, so unlock and relock run once per
    /// change rather than every frame.
    /// </summary>
    private bool cursorVisible;

    /// <summary>
    /// The full-health inset, captured after rescaling. SetHealthFraction scales its width.
    /// </summary>
    private Rect healthMeterOriginalPixelInset;
    private float originalNameLineHeight;

    /// <summary>
    /// Eight bounding-box corners, reused on each PositionAbove call instead of allocating new
    /// ones.
    /// </summary>
    private Vector3[] pupBoundsWorldPointsCached;

    /// <summary>
    /// The last GUI-space position, kept for the overlap checks between handlers.
    /// </summary>
    private Vector3 guiPoint;

    public void Awake() {
        worldMap = FindObjectOfType<WorldMap>();
    }

    private void Start() {
        togglePlayerName = FindObjectOfType<TogglePlayerName>();
        
        pupBoundsWorldPointsCached = new Vector3[8];

        GUIScaleManager.RescaleGUITexture(healthMeterBackground, updateScale: false, updatePixelOffset: false, updatePixelOffsetX: false, updatePixelOffsetY: false, applyScale: applyScalingMultipliers, updateInset: false);
        GUIScaleManager.RescaleGUITexture(healthMeterEmpty, updateScale: false, updatePixelOffset: false, updatePixelOffsetX: false, updatePixelOffsetY: false, applyScale: applyScalingMultipliers, updateInset: false);
        GUIScaleManager.RescaleGUITexture(healthMeter, updateScale: false, updatePixelOffset: false, updatePixelOffsetX: false, updatePixelOffsetY: false, applyScale: applyScalingMultipliers, updateInset: false);

        healthMeterOriginalPixelInset = healthMeter.pixelInset;
        originalNameLineHeight = nameLine.transform.localPosition.y;
        // The public nameLineHeightAlone field itself is multiplied here, so running this again
        // would scale it twice.
        if (applyScalingMultipliers) {
            originalNameLineHeight *= GUIScaleManager.GetScaleMultiplier();
            nameLineHeightAlone *= GUIScaleManager.GetScaleMultiplier();
        }
    }

    private void LateUpdate() {
        bool doMapStuff = worldMap.doGUIStuff;

        // Buttons need all four conditions. The health meter ignores buttonsVisible.
        UpdateButtonVisibility(inLookDirection && closeEnough && buttonsVisible && !doMapStuff);
        healthMeterContainer.SetActive(inLookDirection && closeEnough && !doMapStuff);
        if (!doMapStuff) {
            // The name shows while the pup is in the look direction and is either close enough or
            // has name tags switched on.
            nameLine.gameObject.SetActive(inLookDirection && (closeEnough || togglePlayerName.GetNametagStatus()));
            // The name sits higher when the health meter is shown beneath it; otherwise it uses
            // nameLineHeightAlone.
            nameLine.transform.localPosition = new Vector3(nameLine.transform.localPosition.x, healthMeterContainer.activeSelf ? originalNameLineHeight : nameLineHeightAlone, nameLine.transform.localPosition.z);
        } else {
            nameLine.gameObject.SetActive(togglePlayerName.GetNametagStatus());
            nameLine.transform.localPosition = new Vector3(nameLine.transform.localPosition.x, 0f, nameLine.transform.localPosition.z);
        }
    }
    
    private void UpdateButtonVisibility(bool display) {
        // Cursor lock changes apply only off iPhone and Android.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
            if (display) {
                if (!cursorVisible) {
                    WindowManager.UnlockCursor();
                    cursorVisible = true;
                }
            } else {
                if (cursorVisible) {
                    WindowManager.RelockCursor();
                    cursorVisible = false;
                }
            }
        }

        // Pickup and drop are mutually exclusive through carried. Feed also requires feedable.
        feedButton.gameObject.SetActive(display && feedable);
        pickupButton.gameObject.SetActive(display && !carried);
        dropButton.gameObject.SetActive(display && carried);
    }

    public bool IsDisplayingButton() {
        return feedButton.gameObject.activeSelf || pickupButton.gameObject.activeSelf || dropButton.gameObject.activeSelf;
    }

    public bool IsFeedButtonDisplayed() {
        return feedButton.gameObject.activeSelf;
    }

    public bool IsPickupButtonDisplayed() {
        return pickupButton.gameObject.activeSelf;
    }

    public void SetInLookDirection(bool inLookDirection) {
        this.inLookDirection = inLookDirection;
    }

    public void SetCloseEnough(bool closeEnough) {
        this.closeEnough = closeEnough;
    }

    public void SetButtonsVisible(bool buttonsVisible) {
        this.buttonsVisible = buttonsVisible;
    }

    public void SetName(string name) {
        nameLine.text = name;
    }

    public void SetHealthFraction(float healthFraction) {
        // Only the width changes. Example: an original width of 100 and a fraction of 0.25 give
        // 25, with x kept, so the right edge moves left.
        healthMeter.pixelInset = new Rect(healthMeterOriginalPixelInset.x, healthMeterOriginalPixelInset.y, healthMeterOriginalPixelInset.width * healthFraction, healthMeterOriginalPixelInset.height);
    }

    public void PositionAbove(Transform pupTransform) {
        Bounds bounds = pupTransform.GetComponentInChildren<SkinnedMeshRenderer>().bounds;
        pupBoundsWorldPointsCached[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
        pupBoundsWorldPointsCached[1] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
        pupBoundsWorldPointsCached[2] = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
        pupBoundsWorldPointsCached[3] = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
        pupBoundsWorldPointsCached[4] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
        pupBoundsWorldPointsCached[5] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
        pupBoundsWorldPointsCached[6] = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
        pupBoundsWorldPointsCached[7] = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);

        // Starts at infinity so the first corner always replaces it. The loop keeps the smallest
        // GUI-space y among the eight corners.
        float screenYMin = float.PositiveInfinity;

        // On the map both the camera and the offset switch to the map versions.
        Camera camera = worldMap.doGUIStuff ? worldMap.mapCamera : Camera.main;
        Vector3 offset = worldMap.doGUIStuff ? offsetOnMap : offsetFromPupTop;
        foreach (Vector3 boundsWorldPoint in pupBoundsWorldPointsCached) {
            float screenY = GUIScaleManager.ScreenToGUIPoint(camera.WorldToScreenPoint(boundsWorldPoint)).y;
            screenYMin = Mathf.Min(screenYMin, screenY);
        }

        Vector3 pupPosition = GUIScaleManager.ScreenToGUIPoint(camera.WorldToScreenPoint(pupTransform.position));
        SetPosition(new Vector3(pupPosition.x + offset.x, screenYMin - offset.y, pupPosition.z + offset.z));
    }

    private void SetPosition(Vector3 guiPoint) {
        this.guiPoint = guiPoint;

        // The overlay is placed in viewport coordinates through Camera.main, even while the map
        // camera did the projection.
        transform.position = Camera.main.ScreenToViewportPoint(GUIScaleManager.GUIToScreenPoint(guiPoint));

        // This turns buttonsVisible off, and it stays off until SetButtonsVisible is called again.
        if (guiPoint.x < minDistanceFromScreenSides || guiPoint.x > GUIScaleManager.GetGUIWidth() - minDistanceFromScreenSides) buttonsVisible = false;
    }

    public Vector3 GetOverlapWith(PuppyButtonHandler other, float radius) {
        // Gives no push for the same handler, when either pup is not close enough, or while the
        // map is shown.
        if (other == this || !closeEnough || !other.closeEnough || worldMap.doGUIStuff) return Vector3.zero;

        if (Vector3.Distance(guiPoint, other.guiPoint) >= radius * 2) return Vector3.zero;
        // Example: radius 30 and distance 40 give a push of length 20, pointing from the other
        // handler toward this one.
        return (guiPoint - other.guiPoint).normalized * (radius * 2 - Vector3.Distance(guiPoint, other.guiPoint));
    }

    public void ResolveConflictWith(PuppyButtonHandler other, Vector3 shift) {
        // Moves by the shift and repeats the screen-side check through SetPosition.
        SetPosition(guiPoint + shift);
    }

    public void SetCarried(bool carried) {
        this.carried = carried;
    }

    public void SetFeedable(bool feedable) {
        this.feedable = feedable;
    }

    public bool FeedButtonPressed() {
        return feedButton.PressEndedThisFrame;
    }

    public bool PickupButtonPressed() {
        return pickupButton.PressEndedThisFrame;
    }

    public bool DropButtonPressed() {
        return dropButton.PressEndedThisFrame;
    }
}
