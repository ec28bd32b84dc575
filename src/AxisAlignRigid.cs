/*
 * Places an unrotated box in world space: its centre is the _x,_y offset plus the position of an
 * optional shared transform, and points convert between spaces by plain translation.
 */
using UnityEngine;

namespace Digger
{
	public class AxisAlignRigid : Rigid
	{
		public AxisAlignRigidTransform _tranform;
		
		public AxisAlignRigid()
		{

		}

		public override Vector3 GetWorldPosition ()
		{
			float x = _x;
			float y = _y;
			if(_tranform != null)
			{
				x = _tranform.position.x + _x;
				y = _tranform.position.y + _y;
			}
			return new Vector3(x,y,0);
		}

		public override Vector3 WorldToLocal (Vector3 point)
		{
			Vector3 world_pos = GetWorldPosition();
			return point - world_pos;
		}

		public override Vector3 LocalToWorld (Vector3 point)
		{
			Vector3 world_pos = GetWorldPosition();
			return point + world_pos;
		}

		/// <summary>
		/// Directions pass through unchanged because this rigid never rotates or scales.
		/// </summary>
		public override Vector3 LocalToWorldVector (Vector3 vector)
		{
			return vector;
		}
	}
}
