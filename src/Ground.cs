using UnityEngine;

namespace Digger
{
	/// <summary>
	/// One ground piece: its box on the grid, its HP and the prefab copy that shows it. Pieces are
	/// handed out by GroundPool and go back to it when destroyed or when their grid is cleared.
	/// </summary>
	public class Ground : RigidOwner
	{
		public EGroundType _type = EGroundType.Empty;
		public bool _gold;
		public float _hp;
		public float _damge;
		public AxisAlignRigid _rigid = new AxisAlignRigid();
		public GroundGrid _grid;
		public int x;
		public int y;

		private float _maxHp;
		private GroundPool _pool;
		private GameObject _visual;
		private Renderer _renderer;
		private Texture _defaultTex;

		public GameObject Visual { get { return _visual; } }

		public Ground(EGroundType type, GameObject visual, GroundPool pool)
		{
			_type = type;
			_visual = visual;
			_pool = pool;
			_renderer = visual.GetComponentInChildren<Renderer>(true);
			if (_renderer != null)
			{
				_defaultTex = _renderer.material.mainTexture;
			}
			SetRigid(_rigid);
		}

		/// <summary>
		/// Readies a piece taken from the pool; a null goldTex keeps the prefab's own texture.
		/// </summary>
		public void Init(bool gold, Texture goldTex)
		{
			_gold = gold;
			_grid = null;
			if (_renderer != null)
			{
				_renderer.material.mainTexture = goldTex != null ? goldTex : _defaultTex;
			}
		}

		/// <summary>
		/// Position of the piece's centre relative to its grid's top-left corner; the rigid's size
		/// must already be set, because the corners are cached here.
		/// </summary>
		public void SetPosition(float px, float py)
		{
			_rigid._x = px;
			_rigid._y = py;
			_rigid.Init();
			UpdateVisualPosition();
		}

		/// <summary>
		/// Last step of placing a piece: its world position is known from here on, so HP and bomb
		/// damage are taken for that depth and the piece starts undamaged.
		/// </summary>
		public void SetRigidTransform(AxisAlignRigidTransform transform)
		{
			_rigid._tranform = transform;
			Vector3 position = UpdateVisualPosition();
			switch (_type)
			{
			case EGroundType.Rock:
				_maxHp = Game.Instance.GetRockHP(position);
				break;
			case EGroundType.Ice:
				_maxHp = Game.Instance.GetIceHP(position);
				break;
			default:
				_maxHp = Game.Instance.GetSoilHP(position);
				break;
			}
			_damge = _type == EGroundType.Bomb ? Game.Instance.GetBombDamage(position) : 0;
			_hp = _maxHp;
			UpdateColor();
		}

		/// <summary>
		/// Damage from a gear; returns true when it destroyed the piece, which is then already gone.
		/// </summary>
		public bool OnDamage(float damage)
		{
			if (OnCollisionDamage(damage))
			{
				Destroy();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Wear from touching the hull; only reports whether the HP ran out and leaves destroying
		/// the piece to the caller.
		/// </summary>
		public bool OnCollisionDamage(float damage)
		{
			_hp -= damage;
			UpdateColor();
			return _hp <= 0;
		}

		public void Destroy()
		{
			FXPool.Instance.Play(_rigid.GetWorldPosition(), GetFXType());
			if (_grid != null)
			{
				_grid.OnGroundDestroy(this);
			}
			else
			{
				_pool.Destroy(this);
			}
		}

		private EFXType GetFXType()
		{
			switch (_type)
			{
			case EGroundType.Rock:
				return EFXType.RockDestroy;
			case EGroundType.Ice:
				return EFXType.IceDestroy;
			case EGroundType.Bomb:
				return EFXType.Exploid;
			default:
				return EFXType.SoilDestroy;
			}
		}

		private Vector3 UpdateVisualPosition()
		{
			Vector3 position = _rigid.GetWorldPosition();
			position.z = Depth._GROUND_DEPTH;
			_visual.transform.position = position;
			return position;
		}

		private void UpdateColor()
		{
			if (_renderer != null)
			{
				_renderer.material.color = _pool.GetColor(_maxHp > 0 ? _hp / _maxHp : 0);
			}
		}
	}
}
