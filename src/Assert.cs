using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace Digger
{
/// <summary>
/// Helper class for Assertion in Unity3D
/// </summary>
public class Assert
{
	/// <summary>
	/// Simple assert bool check
	/// </summary>
	/// <param name='comparison'>
	/// Comparison.
	/// </param>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	[Conditional("UNITY_EDITOR")]
	public static void Check(bool comparison, string message, Object context = null)
	{
		// Calls to Check and Trace, together with their arguments, are removed from builds without
		// UNITY_EDITOR, so the arguments must not have side effects.
		if(!comparison)
		{
			Debug.LogError(message,context);
			// Pauses the editor at the failing check.
			Debug.Break();
		}
	}
	/// <summary>
	/// Trace alert
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	[Conditional("UNITY_EDITOR")]
	public static void Trace(string message)
	{	
		Debug.LogWarning(message);
	}
}
}
