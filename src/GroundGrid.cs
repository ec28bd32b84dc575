/*
 * Holds one rectangular block of ground tiles in a fixed 50 by 50 array, creating tiles from a
 * shared pool and returning them to it. Pregenerate places the block with its top-left corner at
 * the given point and rows running downward, and shows its background. GenerateImp then fills each
 * cell using the Underground strategies, a bomb roll and a gold roll, so Pregenerate must come
 * first. Reset returns every tile to the pool. Queries map world points to cell indices through
 * the block's transform: GetRigidList collects tiles overlapping a box, and RayCast walks cell by
 * cell until it meets a tile, runs out of distance or leaves the block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Digger
{
	/// <summary>
    /// 存储Ground的网格.
	/// </summary>
    public class GroundGrid
    {
		/// <summary>
		/// Cell counts of the generated area, capped at 50; zero until GenerateImp runs and again
		/// after Reset.
		/// </summary>
		private int _width, _height;
		private float _size;

        /// <summary>
        /// 地块的集合
        /// </summary>
		private GroundPool _pool;

        /// <summary>
        /// 是否已经生成过了
        /// </summary>
        private bool _generated = false;

		/// <summary>
		/// True only between GenerateImp and Reset; Pregenerate alone leaves it false.
		/// </summary>
		public bool Generated { get { return _generated; } }

		/// <summary>
		/// 网格最大大小
		/// </summary>
		private static int MAX_WIDTH = 50, MAX_HEIGHT = 50;

		/// <summary>
		/// 网格存储
		/// </summary>
		private Ground[,] _grid = new Ground[MAX_WIDTH, MAX_HEIGHT];
		/// <summary>
		/// Axis-aligned box spanning the whole block, centred on it.
		/// </summary>
		private AxisAlignRigid _root = new AxisAlignRigid();
		/// <summary>
		/// Holds the block's top-left corner, the origin that every cell position is offset from.
		/// </summary>
		private AxisAlignRigidTransform _transform = new AxisAlignRigidTransform();

        /// <summary>
        /// 所有相交的刚体都会存在这里
        /// </summary>
		private List<Rigid> _rigidList = new List<Rigid> ();

        /// <summary>
        /// 地下生成策略
        /// </summary>
        private Underground _underground;
		private GameObject _backgroundVisual;

		public Rigid GetRootRigid()
		{
			return _root;
		}

		public AxisAlignRigidTransform GetTransform()
		{
			return _transform;
		}

        /// <summary>
        /// 初始化整个网格
        /// </summary>
        public void Init(GroundPool pool, Underground underground, GameObject backgroundVisual)
		{
			_pool = pool;
            _underground = underground;
			_backgroundVisual = backgroundVisual;
			_backgroundVisual.SetActive (false);
			// All 50 by 50 cells start empty, so any cell read later is either a tile or null.
			for (int i = 0; i < MAX_WIDTH; ++i) 
			{
				for (int j = 0; j < MAX_HEIGHT; ++j) 
				{
					_grid[i, j] = null;
				}
			}
		}

        /// <summary>
        /// 重置
        /// </summary>
		public void Reset()
		{
			// ClearGrid walks only the current _width by _height area, so it must run before those
			// counts are zeroed below.
			ClearGrid (_grid);
			_backgroundVisual.SetActive (false);
			_width = 0;
			_height = 0;
			_size = 0;
			_generated = false;
		}

		private void ClearGrid(Ground[, ] grid)
		{
			for (int i = 0; i < _width; ++i)
			{
				for (int j = 0; j < _height; ++j) 
				{
					var ground = grid [i, j];
					if (ground != null) 
					{
						_pool.Destroy (ground);
						grid [i, j] = null;
					}
				}
			}
		}

		/// <summary>
		/// Places the block without creating tiles: (x, y) becomes the top-left corner, so for x
		/// -10.5, y 0 and a 20 by 20 size the root box centre is (-0.5, -10).
		/// </summary>
		public void Pregenerate(float x, float y, float width, float height, float size)
		{
			_transform.position.x = x;
			_transform.position.y = y;
			_root._x = x + width / 2;
			_root._y = y - height / 2;
			_root._width = width;
			_root._height = height;
			_root.Init ();

			_backgroundVisual.SetActive (true);
			Vector3 pos = new Vector3 (_root._x, _root._y, Depth._BACKGROUND_DEPTH);
			_backgroundVisual.transform.position = pos;

			// Generate() later reads this size and the root box dimensions, so both come from this
			// call.
			_size = size;
		}

        public void Generate()
        {
			GenerateImp (_transform.position.x, _transform.position.y, _root._width, _root._height, _size);
        }

		/// <summary>
		/// 生成整个网格
		/// </summary>
		public void Generate(float x, float y, float width, float height, float size)
		{
			Pregenerate (x, y, width, height, size);
			GenerateImp (x, y, width, height, size);
		}

		/// <summary>
		/// World positions are offset from _transform.position, so Pregenerate must already have
		/// placed the block.
		/// </summary>
		public void GenerateImp(float x, float y, float width, float height, float size)
		{
			// compute width and height
			_width = (int)Mathf.Ceil(width / size);
			// Partial cells round up, e.g. width 20.5 with size 1 gives 21 columns, and anything
			// above 50 is cut to 50.
			_height = (int)Mathf.Ceil(height / size);
            _width = Mathf.Min(_width, MAX_WIDTH);
            _height = Mathf.Min(_height, MAX_HEIGHT);

			// generate grid
			Vector3 position = Vector3.zero;
			for (int i = 0; i < _width; ++i)
			{
				for (int j = 0; j < _height; ++j) 
				{
					// compute visual local position
					float py = -j * size - size  / 2;
					// Cell centres step right with i and down with j: with size 1, cell (0, 0) is
					// at local (0.5, -0.5) and (3, 2) at (3.5, -2.5).
					float px = i * size + size / 2;
					position.x = px + _transform.position.x;
					position.y = py + _transform.position.y;

                    // apply strategies to determine type
                    var strategyResult = _underground.ApplyStrategies(position, i, j);
                    // Cells no strategy claims default to soil.
                    var type = EGroundType.Soil;
                    if (strategyResult.apply)
                    {
                        type = strategyResult.type;
                    }

                    // generate special type base on some situation
					type = GenerateType(type, position);

					// GenerateType can turn any non-buff type, Empty included, into Bomb before
					// this check.
					if (type == EGroundType.Empty) 
					{
						_grid[i, j] = null;
					} else 
					{
                        // Each tile records this grid and its cell indices so OnGroundDestroy can
                        // clear the right cell.
                        var ground = _pool.Create(type, GenerateGold(type));
						_grid [i, j] = ground;
						ground._grid = this;
						ground.x = i;
						ground.y = j;
						ground._rigid._width = size;
						ground._rigid._height = size;
                        ground.SetPosition (px, py);
						ground.SetRigidTransform (_transform);
					}
				}
			}
			_generated = true;
		}
        /// <summary>
        /// 随机决定某个地块是否出现金币
        /// </summary>
        private bool GenerateGold(EGroundType type)
        {
            // No gold while the tutorial disallows coins, and never on bomb or buff tiles.
            if (!MonoSingleton<Game>.Instance.Tutorial.ShouldGenerateCoin())
            {
                return false;
            }

            if(type == EGroundType.Bomb)
            {
                return false;
            }

            if (type == EGroundType.Buff)
            {
                return false;
            }
            // Integer Random.Range excludes 100, so the roll is 0 to 99 and a gold rate of 30
            // gives a 30 in 100 chance.
            return Random.Range(0, 100) < MonoSingleton<Game>.Instance.GetGoldRate();
        }

		/// <summary>
		/// Gets the rigids of all grounds intersecting the given area.
		/// </summary>
		public List<Rigid> GetRigidList(Vector3 center, Vector2 size, Transform transform)
		{
			Vector3 worldPosition = transform.TransformPoint (center);
			TransformRigid tr = new TransformRigid ();
			tr._height = size.y;
			tr._width = size.x;
			tr._x = center.x;
			tr._y = center.y;
			tr._transform = transform;
			tr.Init ();
			// Projecting the possibly rotated box onto the grid's axes gives its axis-aligned
			// extent, so the search covers its full bounding rectangle.
			Vector2 pxRange = tr.ProjectOnAxis (EAxis.X, _root);
			Vector2 pyRange = tr.ProjectOnAxis (EAxis.Y, _root);
			float height = (pyRange.y - pyRange.x);
			float width = (pxRange.y - pxRange.x);

			// The same list is cleared and returned on every call, so a caller must copy it before
			// calling again.
			_rigidList.Clear ();

			// convert range to proximately grid
			Vector3 localPosition = _transform.WorldToLocal (worldPosition);
			float left = localPosition.x - width / 2;
			float top = localPosition.y + height / 2;
			// One more than the cells the size fills, so the cells the area only touches at its
			// edges are tried too.
			int w = Mathf.CeilToInt(width / _size) + 1;
			// For a width of 1.5 and size 1, three columns are sampled.
			int h = Mathf.CeilToInt(height / _size) + 1;
			for (int i = 0; i < w; ++i) 
			{
				for (int j = 0; j < h; ++j) 
				{
					float py = - j * _size + top;
					float px = i * _size + left;
					// Each sample point floors to a cell; rows use -py because they grow downward,
					// e.g. py -2.3 gives row 2.
					int x = (int)Mathf.Floor (px / _size);
					int y = (int)Mathf.Floor (- py / _size);
					if (x >= 0 && x < _width && y >= 0 && y < _height) 
					{
						Ground ground = _grid [x, y];
						if (ground != null) 
						{
							// The cell lookup is coarse; this exact overlap test against the
							// rotated box decides inclusion.
							RigidCollisionData d = Rigid.AxisAlignDetect (ground._rigid, tr);
							if (d._collided) 
							{
								_rigidList.Add (_grid[x, y]._rigid);
							}
						}
					}
				}
			}
			return _rigidList;
		}

		/// <summary>
		/// Uses the indices stored on the tile at creation; the cell is cleared before the tile
		/// goes back to the pool.
		/// </summary>
		public void OnGroundDestroy(Ground ground)
		{
            _grid[ground.x, ground.y] = null;
            _pool.Destroy(ground);
		}

        /// <summary>
        /// randomly switch some type of ground to another type
        /// </summary>
        private EGroundType GenerateType(EGroundType type, Vector3 position)
        {
            if(type == EGroundType.Buff)
            {
                return type;
            }


            // Any other type, including strategy results such as rock or ice, becomes a bomb when
            // the 0 to 99 roll is below this position's bomb rate.
            int rate = MonoSingleton<Game>.Instance.GetBombRate(position);
            if (rate > Random.Range(0, 100))
            {
                return EGroundType.Bomb;
            }
            return type;
        }

        /// <summary>
        /// Starts in the cell holding the point, clamped into the grid so a point just outside
        /// starts at the nearest edge cell. If that cell already holds a tile, the result keeps the
        /// start position and stats Step.
        /// </summary>
        public RaycastResult RayCast(Vector3 position, Vector3 direction, float distance)
        {
            RaycastResult result = new RaycastResult();
            Vector3 localPos = _transform.WorldToLocal(position);
            int x = (int)Mathf.Floor(localPos.x / _size);
            int y = (int)Mathf.Floor(-localPos.y / _size);
            x = Mathf.Clamp(x, 0, _width - 1);
            y = Mathf.Clamp(y, 0, _height - 1);
            var ground = _grid[x, y];
            ERayCastStats stats = ERayCastStats.Step;
            while(ground == null && stats == ERayCastStats.Step)
            {
                stats = Stepforward(ref localPos, direction, ref distance, ref x, ref y);
                ground = _grid[x, y];
            }
            result.position = _transform.LocalToWorld(localPos);
            result.ground = ground;
            result.x = x;
            result.y = y;
            result.stats = stats;
            return result;
        }

        /// <summary>
        /// ReachedDistance and ReachedBound end a walk, Step lets it continue, and Invalid marks a
        /// result that no walk produced.
        /// </summary>
        public enum ERayCastStats
        {
            ReachedDistance,
            ReachedBound,
            Step,
            Invalid = 0x0fffffff
        }

        /// <summary>
        /// Crosses whichever cell boundary the ray meets first. xd and yd are ray parameters in
        /// multiples of direction's length, so distance is spent in that unit. Example: size 1,
        /// point (0.5, -0.5) in cell (0, 0), direction (1, 0); the right edge is 0.5 away, so xd is
        /// 0.5 and yd is infinite. The point moves to (1, -0.5) and x becomes 1.
        /// </summary>
        private ERayCastStats Stepforward(ref Vector3 position, Vector3 direction, ref float distance, ref int x, ref int y)
        {
            float px = x * _size + _size / 2;
            float py = -y * _size - _size / 2;
            Vector2 dirLocal = Vector2.zero;
            if(direction.x > 0)
            {
                dirLocal.x = Mathf.Abs(px + _size / 2 - position.x);
            }else
            {
                dirLocal.x = Mathf.Abs(px - _size / 2 - position.x);
            }

            if (direction.y > 0)
            {
                dirLocal.y = Mathf.Abs(py + _size / 2 - position.y);
            }
            else
            {
                dirLocal.y = Mathf.Abs(py - _size / 2 - position.y);
            }

            float xd = Mathf.Abs(dirLocal.x / direction.x);
            float yd = Mathf.Abs(dirLocal.y / direction.y);

            if (xd < yd)
            {
                // move position to boundary depth
                if(distance < xd)
                {
                    // Too little distance left to reach the boundary, so the walk stops partway
                    // inside the current cell.
                    position = position + distance * direction;
                    return ERayCastStats.ReachedDistance;
                }
                distance -= xd;
                position = position + xd * direction;
                // Leaving the grid clamps the index back and reports ReachedBound, with the point
                // on the outer edge.
                x += direction.x > 0 ? 1 : -1;
                if (x < 0)
                {
                    x = 0;
                    return ERayCastStats.ReachedBound;
                }
                else if(x > _width - 1)
                {
                    x = _width - 1;
                    return ERayCastStats.ReachedBound;
                }
            }
            else
            {
                if(distance < yd)
                {
                    position = position + distance * direction;
                    return ERayCastStats.ReachedDistance;
                }

                distance -= yd;
                position = position + yd * direction;
                // Row indices grow downward, so moving up decreases y.
                y += (direction.y > 0 ? -1 : 1);
                if(y < 0)
                {
                    y = 0;
                    return ERayCastStats.ReachedBound;
                }
                else if(y > _height - 1)
                {
                    y = _height - 1;
                    return ERayCastStats.ReachedBound;
                }
            }
            return ERayCastStats.Step;
        }

        /// <summary>
        /// ground is null unless the walk ended on a tile; x and y are the last cell visited.
        /// </summary>
        public class RaycastResult
        {
            public Vector3 position = Vector3.zero;
            public int x;
            public int y;
            public Ground ground = null;
            public ERayCastStats stats = ERayCastStats.Invalid;
        }
	}
}
