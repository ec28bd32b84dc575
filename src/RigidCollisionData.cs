/*
 * Stores the result of a box-overlap test and is recycled through one shared pool that starts with
 * 100 instances. Offsets ending in 1 are measured along _rigid1's axes and those ending in 2 along
 * _rigid2's. CaculateCollisionNormalAndOffset picks the shallowest of these to give a push-out
 * direction and distance.
 */
using UnityEngine;

namespace Digger
{
	public class RigidCollisionData
	{
		public bool _collided = false;
		public Rigid _rigid1;
		public Rigid _rigid2;
		public float _x_offset1 = 0;
		public float _nx_offset1 = 0;
		public float _y_offset1 = 0;
		public float _ny_offset1 = 0;
		public float _x_offset2 = 0;
		public float _nx_offset2 = 0;
		public float _y_offset2 = 0;
		public float _ny_offset2 = 0;

		public RigidCollisionData()
		{

		}


		/// <summary>
		/// Static, so every Create, Clone and Destroy call in the program shares this one pool.
		/// </summary>
		private static RigidCollisionDataPool _pool = new RigidCollisionDataPool(100);
		public static RigidCollisionData Create()
		{
			return _pool.Create();
		}

		public static RigidCollisionData Clone(RigidCollisionData data)
		{
			RigidCollisionData newData = _pool.Create();
			newData._rigid1 = data._rigid1;
			newData._rigid2 = data._rigid2;
			newData._x_offset1 = data._x_offset1;
			newData._x_offset2 = data._x_offset2;
			newData._y_offset1 = data._y_offset1;
			newData._y_offset2 = data._y_offset2;
			newData._nx_offset1 = data._nx_offset1;
			newData._nx_offset2 = data._nx_offset2;
			newData._ny_offset1 = data._ny_offset1;
			newData._ny_offset2 = data._ny_offset2;
			newData._collided = data._collided;
			return newData;
		}

		/// <summary>
		/// Reset runs before pooling so a reused instance never carries old rigids or offsets.
		/// </summary>
		public static void Destroy(RigidCollisionData data)
		{
			data.Reset();
			_pool.Destroy(data);
		}

		public void Reset()
		{
			_collided = false;
			_rigid1 = null;
			_rigid2 = null;
			_x_offset1 = 0;
			_nx_offset1 = 0;
			_y_offset1 = 0;
			_ny_offset1 = 0;
			_x_offset2 = 0;
			_nx_offset2 = 0;
			_y_offset2 = 0;
			_ny_offset2 = 0;
		}

		/// <summary>
		/// Compares the smallest depth for each rigid and keeps the shallower one, with ties going
		/// to rigid1, whose normal is negated. The offset is returned as a magnitude: offset1 -0.5
		/// against offset2 1.2 gives -normal1 and 0.5.
		/// </summary>
		public void CaculateCollisionNormalAndOffset(out Vector3 normal, out float offset)
		{
			normal = Vector3.zero;
			offset = 0;
			Vector3 normal1;
			float offset1;
			CaculateCollisionNormalAndOffsetImp(_x_offset1, _nx_offset1, _y_offset1, _ny_offset1, _rigid1, out normal1, out offset1);
			Vector3 normal2;
			float offset2;
			CaculateCollisionNormalAndOffsetImp(_x_offset2, _nx_offset2, _y_offset2, _ny_offset2, _rigid2, out normal2, out offset2);

			if(Mathf.Abs(offset1) > Mathf.Abs(offset2))
			{
				normal = normal2;
				offset = Mathf.Abs(offset2);
			}
			else
			{
				normal = -normal1;
				offset = Mathf.Abs(offset1);
			}
		}

		/// <summary>
		/// Picks the side with the smallest absolute depth and returns that side's world normal
		/// from the given rigid. Checks run X, Y, NY, NX, so earlier ones win ties: x = 1 and y = 1
		/// yields the X normal.
		/// </summary>
		private void CaculateCollisionNormalAndOffsetImp(float x, float nx, float y, float ny, Rigid rigid, out Vector3 normal, out float offset)
		{
			normal = Vector3.zero;
			offset = 0;
			float fabs_x = Mathf.Abs(x);
			float fabs_y = Mathf.Abs(y);
			float fabs_nx = Mathf.Abs(nx);
			float fabs_ny = Mathf.Abs(ny);

			if( fabs_x <= fabs_y && fabs_x <= fabs_nx && fabs_x <= fabs_ny)
			{
				normal = rigid.GetWorldNormal(EAxis.X);
				offset = fabs_x;
				return;
			}
			if( fabs_y <= fabs_x && fabs_y <= fabs_ny && fabs_y <= fabs_nx)
			{
				normal = rigid.GetWorldNormal(EAxis.Y);
				offset = fabs_y;
				return;
			}
			if(fabs_ny <= fabs_x && fabs_ny <= fabs_y && fabs_ny <= fabs_nx)
			{
				normal = rigid.GetWorldNormal(EAxis.NY);
				offset = fabs_ny;
				return;
			}
			if(fabs_nx <= fabs_x && fabs_nx <= fabs_ny && fabs_nx <= fabs_y)
			{
				normal = rigid.GetWorldNormal(EAxis.NX);
				offset = fabs_nx;
				return;
			}
		}
	}
}
