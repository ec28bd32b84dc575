using UnityEngine;
using System.Collections.Generic;

namespace Digger
{
	/// <summary>
	/// Idle ground pieces per type, made from that type's prefabs; a piece is either handed out or
	/// idle and inactive here, never both.
	/// </summary>
	public class GroundPool
	{
		private Dictionary<EGroundType, List<GameObject>> _prefabs = new Dictionary<EGroundType, List<GameObject>>();
		private Dictionary<EGroundType, List<Ground>> _pool = new Dictionary<EGroundType, List<Ground>>();
		private List<Texture> _goldTexs = new List<Texture>();
		private Color _goodColor = Color.white;
		private Color _damagedColor = Color.white;
		private Color _brokenColor = Color.white;

		public void AddPrefab(EGroundType type, List<GameObject> prefabs)
		{
			List<GameObject> list;
			if (!_prefabs.TryGetValue(type, out list))
			{
				list = new List<GameObject>();
				_prefabs[type] = list;
			}
			list.AddRange(prefabs);
		}

		public void SetGoldTexs(List<Texture> texs)
		{
			_goldTexs = texs;
		}

		public void SetColor(Color good, Color damaged, Color broken)
		{
			_goodColor = good;
			_damagedColor = damaged;
			_brokenColor = broken;
		}

		/// <summary>
		/// Makes an empty idle list for every type that has prefabs; AddPrefab must come first.
		/// </summary>
		public void Init()
		{
			foreach (EGroundType type in _prefabs.Keys)
			{
				if (!_pool.ContainsKey(type))
				{
					_pool[type] = new List<Ground>();
				}
			}
		}

		/// <summary>
		/// Makes number idle pieces of every type ahead of use.
		/// </summary>
		public void Pregenerate(int number)
		{
			foreach (KeyValuePair<EGroundType, List<Ground>> pair in _pool)
			{
				for (int i = 0; i < number; ++i)
				{
					pair.Value.Add(CreateImp(pair.Key));
				}
			}
		}

		/// <summary>
		/// Takes the last idle piece of the type, or makes a new one when none is idle; a gold piece
		/// shows a random gold texture.
		/// </summary>
		public Ground Create(EGroundType type, bool gold)
		{
			List<Ground> list = _pool[type];
			Ground ground;
			if (list.Count > 0)
			{
				ground = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
			else
			{
				ground = CreateImp(type);
			}
			Texture goldTex = null;
			if (gold && _goldTexs != null && _goldTexs.Count > 0)
			{
				goldTex = _goldTexs[Random.Range(0, _goldTexs.Count)];
			}
			ground.Init(gold, goldTex);
			ground.Visual.SetActive(true);
			return ground;
		}

		/// <summary>
		/// Hides the piece and makes it idle again; a piece that is already idle is left alone.
		/// </summary>
		public void Destroy(Ground ground)
		{
			if (!ground.Visual.activeSelf)
			{
				return;
			}
			ground.Visual.SetActive(false);
			ground._grid = null;
			_pool[ground._type].Add(ground);
		}

		/// <summary>
		/// Colour for the HP left as a fraction of full: above two thirds good, above one third
		/// damaged, else broken.
		/// </summary>
		public Color GetColor(float rate)
		{
			if (rate > 2.0f / 3.0f)
			{
				return _goodColor;
			}
			if (rate > 1.0f / 3.0f)
			{
				return _damagedColor;
			}
			return _brokenColor;
		}

		private Ground CreateImp(EGroundType type)
		{
			List<GameObject> prefabs = _prefabs[type];
			GameObject visual = GameObject.Instantiate(prefabs[Random.Range(0, prefabs.Count)]);
			visual.SetActive(false);
			return new Ground(type, visual, this);
		}
	}
}
