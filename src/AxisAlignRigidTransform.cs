/*
 * Holds a shared world position that converts points between world and local space by subtracting
 * it or adding it.
 */
using UnityEngine;
namespace Digger
{
	public class AxisAlignRigidTransform {
		public Vector3 position;
		public AxisAlignRigidTransform(){}

		public Vector3 WorldToLocal( Vector3 point)
		{
			return point - position;
		}

		public Vector3 LocalToWorld( Vector3 point)
		{
			return point + position;
		}
	}
}
