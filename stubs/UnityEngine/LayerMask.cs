// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask, with the project's fixed table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Numbers 8 to 17 match the constants in Layers.cs.
		static readonly string[] s_LayerNames = CreateLayerNames();

		static string[] CreateLayerNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = "";
			}
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Scent";
			names[9] = "Compass";
			names[10] = "NPCCreatures";
			names[11] = "Player";
			names[12] = "Scape";
			names[13] = "ActionZones";
			names[14] = "AutopilotZones";
			names[15] = "In World UI";
			names[16] = "Obstacles";
			names[17] = "ScentPlume";
			names[18] = "Instant Drown";
			names[19] = "Water Body Triggers";
			names[20] = "Water2";
			names[21] = "SC Stranger Territories";
			return names;
		}

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 for a name that is not in the table; names are case-sensitive.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			for (int i = 0; i < s_LayerNames.Length; i++)
			{
				if (s_LayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		// "" for an unnamed or out-of-range layer.
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_LayerNames.Length)
			{
				return "";
			}
			return s_LayerNames[layer];
		}

		// Unknown names are skipped.
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null)
			{
				return 0;
			}
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
