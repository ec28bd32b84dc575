/*
 * Box rigid attached to a Unity Transform, so the transform's rotation and scale carry over to its
 * corners and normals; Init captures the _x,_y offset, and conversions rely on it.
 */
using UnityEngine;

namespace Digger
{
	public class TransformRigid : Rigid
	{
		public Transform _transform;
		private Vector3 _localPosition = Vector3.zero;
		
		public TransformRigid()
		{

		}

		public override void Init ()
		{
			base.Init ();
			// The offset is in the transform's local units, so it rotates and scales with the
			// transform.
			_localPosition = new Vector3(_x,_y,0);
		}

		public override Vector3 GetWorldPosition ()
		{
			return _transform.TransformPoint(_localPosition);
		}

		public override Vector3 WorldToLocal (Vector3 point)
		{
			return _transform.InverseTransformPoint(point) - _localPosition;
		}

		public override Vector3 LocalToWorld (Vector3 point)
		{
			return _transform.TransformPoint(point+_localPosition);
		}

		public override Vector3 LocalToWorldVector (Vector3 vector)
		{
			return _transform.TransformVector(vector);
		}
	}
}
