// The engine's part for assets and media: registering resources, and the reset of what the media stand-ins keep.
namespace UnityEngine
{
	public static partial class Engine
	{
		// Registers an asset that Resources.Load(path) returns; a GameObject registered here is a prefab and should be
		// built inside `using (Engine.Prefabs()) { ... }`.
		public static void RegisterResource(string path, Object asset)
		{
			Resources.Register(path, asset);
		}

		static partial void ResetMedia()
		{
			Resources.Reset();
			RenderSettings.Reset();
			QualitySettings.Reset();
			Screen.Reset();
		}
	}
}
