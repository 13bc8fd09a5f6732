/*
 * Base for components whose setup runs as a coroutine and may take data.
 */
using System.Collections;

using UnityEngine;

namespace Sniper.Entity
{
	public abstract class Initializable : MonoBehaviour
	{
		public abstract IEnumerator Init(object data = null);
	}
}
