// Stands in for AndroidInvoke, the base of the JNI call wrappers in src/P31RestKit/Internal.
// There is no Java side here: a call is only logged.
using UnityEngine;

namespace P31RestKit.Internal
{
	public class AndroidInvoke
	{
		protected void call(string method, params object[] args)
		{
			Debug.Log("AndroidInvoke." + method + " (no Java side)");
		}
	}
}
