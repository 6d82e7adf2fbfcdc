// Stand-in for the standard image effect ColorCorrectionCurves: holds its curves and selective colours; nothing is
// drawn. The curves start as the identity.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	public AnimationCurve redChannel = Identity();
	public AnimationCurve greenChannel = Identity();
	public AnimationCurve blueChannel = Identity();
	public AnimationCurve zCurve = Identity();
	public AnimationCurve depthRedChannel = Identity();
	public AnimationCurve depthGreenChannel = Identity();
	public AnimationCurve depthBlueChannel = Identity();
	public bool selectiveCc;
	public Color selectiveFromColor = Color.white;
	public Color selectiveToColor = Color.white;

	static AnimationCurve Identity()
	{
		return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	}
}
