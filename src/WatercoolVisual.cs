/*
 * Declares WatercoolVisual, a GearVisual subclass with no members of its own.
 */
using UnityEngine;

namespace Digger
{
	public class WatercoolVisual : GearVisual
	{
	}
}
