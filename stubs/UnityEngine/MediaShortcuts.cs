// Part of the Unity stand-in: the legacy shortcut properties for audio, animation, cameras, renderers, GUI elements
// and particle emitters, each a plain GetComponent.
namespace UnityEngine
{
	public partial class Component
	{
		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public GUIText guiText
		{
			get { return GetComponent<GUIText>(); }
		}

		public GUITexture guiTexture
		{
			get { return GetComponent<GUITexture>(); }
		}

		public ParticleEmitter particleEmitter
		{
			get { return GetComponent<ParticleEmitter>(); }
		}
	}

	public sealed partial class GameObject
	{
		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public GUITexture guiTexture
		{
			get { return GetComponent<GUITexture>(); }
		}
	}
}
