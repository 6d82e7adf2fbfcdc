// The store stand-ins' part of the engine's reset: the Steam client, Unibill and the virtual controls start afresh
// with each new world.
using Steamworks;

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetStores()
		{
			SteamClient.Reset();
			Unibiller.Reset();
			VCButtonBase.ResetInstances();
			VCAnalogJoystickBase.ResetInstances();
		}
	}
}
