/*
 * Enumerates game modes with fixed int values, so stored or compared numbers stay tied to the same
 * mode.
 */
using UnityEngine;

namespace Sniper.GameModes
{	
 	public enum ModeType : int 
 	{
		/// <summary>
		/// Represents online mode versus another human located in different place
		/// </summary>
		Multiplayer = 0,
		/// <summary>
		/// Offline mode
		/// </summary>
		Practice = 1,	
		/// <summary>
		/// Offline mode with goals and rewards
		/// </summary>
		Career = 2,
        Tutorial = 3
	}
}
