/*
 * Exposes three objects assigned in the inspector for a gear visual through getters: the rocket,
 * its fire and its super fire.
 */
using UnityEngine;

namespace Digger
{
	public class RocketVisual : GearVisual {
		[SerializeField]
		private GameObject _rocket;
		[SerializeField]
		private GameObject _fire;
		[SerializeField]
		private GameObject _superFire;

		public RocketVisual()
		{

		}

		public GameObject GetRocket()
		{
			return _rocket;
		}

		public GameObject GetFire()
		{
			return _fire;
		}

		public GameObject GetSuperFire()
		{
			return _superFire;
		}
	}
}
