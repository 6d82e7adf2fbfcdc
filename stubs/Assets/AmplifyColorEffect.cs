// Stand-in for Amplify Color's camera effect: holds its colour-grading texture and blend; nothing is drawn.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	public Texture LutTexture;
	public float BlendAmount;
}
