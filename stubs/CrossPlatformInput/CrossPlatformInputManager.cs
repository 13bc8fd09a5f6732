// Stands in for Unity Standard Assets' CrossPlatformInput: the manager of virtual axes that on-screen controls write and the game reads.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		/// <summary>The value of a virtual axis (−1..1); 0 while no control writes it.</summary>
		public static float GetAxis(string name)
		{
			float value;
			return _axes.TryGetValue(name, out value) ? value : 0f;
		}

		/// <summary>Written by on-screen controls (Joystick).</summary>
		public static void SetAxis(string name, float value)
		{
			_axes[name] = value;
		}
	}
}
