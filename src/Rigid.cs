/*
 * Models a 2D box of size _width by _height centred on its local origin, and tests two boxes for
 * overlap by projecting each one's corners into the other's local frame. Subclasses supply the
 * space conversions, and Init must run after the size is set so the corners exist before any
 * projection. AxisAlignDetect runs the one-sided test both ways and returns pooled data holding
 * the depths along each side.
 */
using UnityEngine;

namespace Digger
{
	public abstract class Rigid
	{
		// The world representation of the local space.
		public float _x;
		public float _y;
		public float _width;
		public float _height;
		public RigidOwner _owner;

		public abstract Vector3 WorldToLocal( Vector3 point );
		public abstract Vector3 LocalToWorld( Vector3 point );
		public abstract Vector3 LocalToWorldVector(Vector3 vector);
		public abstract Vector3 GetWorldPosition();
		
		/// <summary>
		/// Local-space corners going clockwise from top-left: 0 top-left, 1 top-right, 2
		/// bottom-right, 3 bottom-left; they stay zero until Init runs.
		/// </summary>
		protected Vector3 corner0 = Vector3.zero;
		protected Vector3 corner1 = Vector3.zero;
		protected Vector3 corner2 = Vector3.zero;
		protected Vector3 corner3 = Vector3.zero;

		protected Rigid()
		{

		}
		
		public static Vector3 UP = new Vector3(0,1,0);
		public static Vector3 DOWN = new Vector3(0,-1,0);
		public static Vector3 LEFT = new Vector3(-1,0,0);
		public static Vector3 RIGHT = new Vector3(1,0,0);

		/// <summary>
		/// Example: width 4 and height 2 give corners (-2,1), (2,1), (2,-1) and (-2,-1).
		/// </summary>
		public virtual void Init()
		{
			corner0.x = -this._width/2;
			corner0.y = this._height/2;
			corner1.x = this._width/2;
			corner1.y = this._height/2;
			corner2.x = this._width/2;
			corner2.y = -this._height/2;
			corner3.x = -this._width/2;
			corner3.y = -this._height/2;
		}

		// Get the projection of this Rigid object onto the specified axis defined by the current space.
		public Vector2 ProjectOnAxis(EAxis axis, Rigid worldSpace)
		{
			// Each corner goes from this rigid's local space to world, then into worldSpace's
			// frame, so the interval is measured along the other rigid's axes.
			Vector3 corner0InSpace = worldSpace.WorldToLocal( this.LocalToWorld(corner0));
			Vector3 corner1InSpace = worldSpace.WorldToLocal( this.LocalToWorld(corner1));
			Vector3 corner2InSpace = worldSpace.WorldToLocal( this.LocalToWorld(corner2));
			Vector3 corner3InSpace = worldSpace.WorldToLocal( this.LocalToWorld(corner3));
			// x holds the minimum and y the maximum; NX and NY share the X and Y ranges because
			// only the axis line matters.
			Vector2 value = new Vector2();
			switch(axis)
			{
			case EAxis.X:
			case EAxis.NX:
				value.x = Mathf.Min(Mathf.Min(Mathf.Min(corner0InSpace.x,corner1InSpace.x),corner2InSpace.x),corner3InSpace.x);
				value.y = Mathf.Max(Mathf.Max(Mathf.Max(corner0InSpace.x,corner1InSpace.x),corner2InSpace.x),corner3InSpace.x);
				break;
			case EAxis.Y:
			case EAxis.NY:
				value.x = Mathf.Min(Mathf.Min(Mathf.Min(corner0InSpace.y,corner1InSpace.y),corner2InSpace.y),corner3InSpace.y);
				value.y = Mathf.Max(Mathf.Max(Mathf.Max(corner0InSpace.y,corner1InSpace.y),corner2InSpace.y),corner3InSpace.y);
				break;
			}
			return value;
		}

		// Get the projection of this Rigid object onto the specified axis defined by the local space
		public Vector2 ProjectOnAxis(EAxis axis)
		{
			// In its own frame the box is centred, so the interval runs from minus to plus half
			// the size.
			Vector2 value = new Vector2();
			switch(axis)
			{
			case EAxis.X:
			case EAxis.NX:
				value.x = -this._width/2;
				value.y = this._width/2;
				break;
			case EAxis.Y:
			case EAxis.NY:
				value.x = -this._height/2;
				value.y = this._height/2;
				break;
			}
			return value;
		}

		public Vector3 GetWorldNormal(EAxis axis)
		{
			Vector3 normal = Vector3.zero;
			switch(axis)
			{
			case EAxis.X:
				normal = new Vector3(1,0,0);
				break;
			case EAxis.NX:
				normal = new Vector3(-1,0,0);
				break;
			case EAxis.Y:
				normal = new Vector3(0,1,0);
				break;
			case EAxis.NY:
				normal = new Vector3(0,-1,0);
				break;
			}
			// Brought into world space and normalized, so a rotated or scaled transform still
			// yields a unit direction.
			normal = LocalToWorldVector(normal);
			normal.Normalize();
			return normal;
		}

		private static RigidCollisionData AxisAlignDetectImp(Rigid rigid1, Rigid rigid2)
		{
			RigidCollisionData data = RigidCollisionData.Create();
			Vector2 x1 = rigid1.ProjectOnAxis(EAxis.X);
			Vector2 y1 = rigid1.ProjectOnAxis(EAxis.Y);
			Vector2 x2 = rigid2.ProjectOnAxis(EAxis.X,rigid1);
			Vector2 y2 = rigid2.ProjectOnAxis(EAxis.Y,rigid1);

			// The boxes overlap on rigid1's axes unless one interval ends before the other starts.
			bool collided = !(x1.y < x2.x || x1.x > x2.y || y1.y < y2.x || y1.x > y2.y);
			data._collided = collided;
			if(collided)
			{
				data._rigid1 = rigid1;
				data._rigid2 = rigid2;
				// Depths for pushing apart along each side; x1 = (-2,2) and x2 = (1,5) give
				// _x_offset1 = 1 and _nx_offset1 = -7.
				data._x_offset1 = x1.y - x2.x;
				data._nx_offset1 = x1.x - x2.y;
				data._y_offset1 = y1.y - y2.x;
				data._ny_offset1 = y1.x - y2.y;
			}
			return data;
		}

		public static RigidCollisionData AxisAlignDetect(Rigid rigid1, Rigid rigid2)
		{
			RigidCollisionData retData = RigidCollisionData.Create();
			RigidCollisionData data1 = AxisAlignDetectImp(rigid1, rigid2);
			RigidCollisionData data2 = AxisAlignDetectImp(rigid2, rigid1);
			// Overlap on one box's axes does not prove contact when the other is rotated, so both
			// passes must report overlap; each pass fills the matching 1 or 2 fields.
			if(data1._collided && data2._collided)
			{
				retData._collided = true;
				retData._rigid1 = rigid1;
				retData._rigid2 = rigid2;
				retData._nx_offset1 = data1._nx_offset1;
				retData._nx_offset2 = data2._nx_offset1;
				retData._ny_offset1 = data1._ny_offset1;
				retData._ny_offset2 = data2._ny_offset1;
				retData._x_offset1 = data1._x_offset1;
				retData._x_offset2 = data2._x_offset1;
				retData._y_offset1 = data1._y_offset1;
				retData._y_offset2 = data2._y_offset1;
			}

			// The per-pass records are reset and returned to the pool, and only retData leaves
			// this method.
			RigidCollisionData.Destroy(data1);
			RigidCollisionData.Destroy(data2);
			return retData;
		}
	}
}
