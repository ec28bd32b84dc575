/*
 * Keeps a stack of reusable collision records. Create pops the last record, or allocates a new one
 * when the list is empty. Destroy pushes a record back, so the list can grow past its starting
 * count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Digger
{
	public class RigidCollisionDataPool
	{
		private List<RigidCollisionData> _pool = new List<RigidCollisionData>();

		public RigidCollisionDataPool(int number)
		{
			Init(number);
		}

		private void Init(int number)
		{
			for( int i = 0; i < number; i++)
			{
				_pool.Add(new RigidCollisionData());
			}
		}

		public RigidCollisionData Create()
		{
			if(_pool.Count > 0)
			{
				RigidCollisionData tmp = _pool[_pool.Count-1];
				_pool.RemoveAt(_pool.Count-1);
				return tmp;
			}
			else
			{
				return new RigidCollisionData();
			}
		}

		public void Destroy(RigidCollisionData data)
		{
			_pool.Add(data);
		}
	}
}
