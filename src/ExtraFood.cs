/*
 * Drives an extra-food bar. Start moves the meter pieces by a fixed offset on phones, rescales
 * them, records the meter's full left and right edges and then collapses the bar to zero width.
 * Each Update eases the bar's right edge toward the fraction reported by WolfWalker.singleton. The
 * children are shown only while that fraction is nonzero and one of three missions is unlocked.
 */
using UnityEngine;

public class ExtraFood : MonoBehaviour {

    public GUITexture lifeMeter;
    public GUITexture background;
    public GUITexture empty;
    public GUIText text;
    public GameObject children;

    public Vector2 positionOffsetOnPhones;

    /// <summary>
    /// Full-width left and right pixel edges of the meter after rescaling. Update maps the food
    /// fraction between them, so Start must record them before it collapses the inset.
    /// </summary>
    float LMXMin, LMXMax;

    public void Awake() {
        // Outside networking the behaviour is registered. When networking is on, registration is
        // skipped and the children start hidden.
        if (!GlobalState.DoNetworking) {
            GlobalStated.RegisterBehaviour(this, WQEpisode.Ep2);
        } else if (children) {
            children.SetActiveRecursively(false);
        }
    }

    public void Start() {
        if (lifeMeter) {
            if (GUIScaleManager.IsPhone()) {
                // On phones the three textures' insets all move by the same pixel offset. The text
                // is placed in viewport units, so its offset is divided by the reference width and
                // height instead.
                lifeMeter.pixelInset = new Rect(lifeMeter.pixelInset.x + positionOffsetOnPhones.x, lifeMeter.pixelInset.y + positionOffsetOnPhones.y, lifeMeter.pixelInset.width, lifeMeter.pixelInset.height);
                background.pixelInset = new Rect(background.pixelInset.x + positionOffsetOnPhones.x, background.pixelInset.y + positionOffsetOnPhones.y, background.pixelInset.width, background.pixelInset.height);
                empty.pixelInset = new Rect(empty.pixelInset.x + positionOffsetOnPhones.x, empty.pixelInset.y + positionOffsetOnPhones.y, empty.pixelInset.width, empty.pixelInset.height);
                text.transform.position += new Vector3(positionOffsetOnPhones.x / GUIScaleManager.GetReferenceWidth(), positionOffsetOnPhones.y / GUIScaleManager.GetReferenceHeight(), 0f);
            }

            GUIScaleManager.RescaleGUITexture(lifeMeter, updateScale: true, updatePixelOffset: false, updatePixelOffsetX: true, updatePixelOffsetY: false, applyScale: true, updateInset: true);
            GUIScaleManager.RescaleGUITexture(background, updateScale: true, updatePixelOffset: false, updatePixelOffsetX: true, updatePixelOffsetY: false, applyScale: true, updateInset: true);
            GUIScaleManager.RescaleGUITexture(empty, updateScale: true, updatePixelOffset: false, updatePixelOffsetX: true, updatePixelOffsetY: false, applyScale: true, updateInset: true);
            GUIScaleManager.RescaleGUIText(text, updateScale: true, updatePixelOffset: false, updatePixelOffsetX: true, updatePixelOffsetY: false, applyScale: true, updateInset: true);

            LMXMin = lifeMeter.pixelInset.xMin;
            LMXMax = lifeMeter.pixelInset.xMax;
            // Keeps xMin but sets the width to zero, so the bar starts empty and grows only from
            // Update.
            lifeMeter.pixelInset = new Rect(lifeMeter.pixelInset.x, lifeMeter.pixelInset.y, 0, lifeMeter.pixelInset.height);
        }
    }

    public void Update() {
        if (WolfWalker.singleton == null) return;

        // A zero fraction hides the children whatever the mission state is.
        if (WolfWalker.singleton.GetExtraFoodFraction() != 0) {
            if (TrainPupsMission.Main.MissionIsUnlocked || DefendDenMission.Main.MissionIsUnlocked || FinalJourneyMission.Main.MissionIsUnlocked) {
                // Example: LMXMin 10, LMXMax 110 and fraction 0.5 give a target of 60.
                float targetFoodMeter = Mathf.Lerp(LMXMin, LMXMax, WolfWalker.singleton.GetExtraFoodFraction());

                children.SetActiveRecursively(true);

                Rect pixelInset = lifeMeter.pixelInset;
                // Each frame closes 20% of the remaining gap, per frame rather than per second.
                // Going from 10 toward 60, xMax becomes 20, then 28, then 34.4. The clamp keeps
                // the edge within the recorded full width.
                pixelInset.xMax = Mathf.Clamp(Mathf.Lerp(lifeMeter.pixelInset.xMax, targetFoodMeter, 0.2f), LMXMin, LMXMax);

                lifeMeter.pixelInset = pixelInset;
            } else {
                children.SetActiveRecursively(false);
            }
        } else {
            children.SetActiveRecursively(false);
        }
    }
}
