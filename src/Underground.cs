/*
 * Decides what kind of ground each new tile becomes, and owns the pool and the block matrix that
 * create the tiles. Each UndergroundGenerateStrategy keeps a short queue of rectangular regions
 * below the camera, each copied three times side by side. A tile inside a region takes the
 * strategy's type, with a chance that falls toward the region's edges. Underground runs every
 * strategy for each tile and places a buff tile at stepped depths. In FrustumCull the matrix
 * generates tiles before the regions move, so new regions only affect later generation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Digger
{
    /// <summary>
    /// 一个实例
    /// </summary>
    public class UndergroundGenerateInstance
    {
        public UndergroundGenerateStrategy _strategy;
        public Vector3 _position;
        public List<Vector3> _positions;
        public Vector2 _size;

        /// <summary>
        /// Distance of each side copy of a region from its centre.
        /// </summary>
        static float HORIZONTAL_DISTANCE = 20;
        /// <summary>
        /// Must run after _position is set: a centre x of 3 gives copies at 3, 23 and -17, and only
        /// these positions are searched later.
        /// </summary>
        public void Init()
        {
            _positions = new List<Vector3>();
            _positions.Add(_position);
            _positions.Add(new Vector3(_position.x + HORIZONTAL_DISTANCE, _position.y, _position.z));
            _positions.Add(new Vector3(_position.x - HORIZONTAL_DISTANCE, _position.y, _position.z));
        }
    }

    /// <summary>
    /// 地下的生成策略
    /// 实例范围内的地块会以一定几率生成类型为Type的地块
    /// 每个实例在水平方向上有三个位置
    /// 每个实例有两个范围：
    ///     1. 生成范围：当实例中任何一个位置到达以下这个值的时候，就会生成下一个实例.
    ///     2. 实例范围：实例本身所占用的范围 
    /// 每次生成的时候检查镜头中心是否在生成范围中，如果在则生成对应的地块.
    /// </summary>
    [Serializable]
    public class UndergroundGenerateStrategy
    {
        /// <summary>
        /// 生成距离
        /// </summary>
        public Vector2 _generateDistance;

        /// <summary>
        /// 生成实例范围
        /// </summary>
        public Vector2 _width, _height;

        /// <summary>
        /// 地块类型
        /// </summary>
        public EGroundType _type;

        /// <summary>
        /// Number of regions kept queued, set by Init.
        /// </summary>
        private int _maxInstanceSize;
        private List<UndergroundGenerateInstance> _instances = new List<UndergroundGenerateInstance>();

        static float PREGENERATE_DISTANCE = 20;

        /// <summary>
        /// Init this instance.
        /// </summary>
        public void Init()
        {
            // Keeps enough regions to cover at least 20 units at the minimum gap: a minimum gap of
            // 5 gives ceil(20/5) = 4, and one of 30 or more gives 1.
            float distance = Mathf.Max(_generateDistance.x, PREGENERATE_DISTANCE);
            _maxInstanceSize = (int)Mathf.Ceil(distance / _generateDistance.x);
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            _instances.Clear();
        }

        /// <summary>
        /// Generates the instance.
        /// </summary>
        public void GenerateInstance(Vector3 position)
        {
            UndergroundGenerateInstance lastInstance = null;
            if (_instances.Count > 0)
            {
                // The newest region is taken before pruning, so refills continue below it even if
                // it gets removed.
                lastInstance = _instances[_instances.Count - 1];
                // remove invalid instance
                for (int i = _instances.Count - 1; i >= 0; --i)
                {
                    UndergroundGenerateInstance instance = _instances[i];
                    instance._position.x = position.x;
                    // A region is dropped once its top edge lies above the given point, the camera
                    // centre.
                    if(instance._position.y + instance._size.y / 2 > position.y)
                    {
                        _instances.RemoveAt(i);
                    }
                }
            }

            // Refills the queue, each region a random gap below the previous one and the first
            // below zero. Random.Range on floats includes both limits, so with gaps of 5 to 10 the
            // first centre lies between -10 and -5.
            while (_instances.Count < _maxInstanceSize)
            {
                UndergroundGenerateInstance instance = new UndergroundGenerateInstance();
                instance._strategy = this;
                instance._position.x = position.x; 

                if (lastInstance != null)
                {
                    instance._position.y = lastInstance._position.y - Random.Range(_generateDistance.x, _generateDistance.y);
                }
                else
                {
                    instance._position.y = -Random.Range(_generateDistance.x, _generateDistance.y);
                }
                instance._size.x = Random.Range(_width.x, _width.y);
                instance._size.y = Random.Range(_height.x, _height.y);

                instance.Init();
                _instances.Add(instance);
                lastInstance = instance;
            }
        }

        private void AddInstance(UndergroundGenerateInstance instance)
        {
            if (_instances.Count == _maxInstanceSize)
            {
                _instances.Remove(_instances[0]);
            }
            _instances.Add(instance);
        }

        /// <summary>
        /// Determines which type the specified position.
        /// </summary>
        public ApplyResult Apply(Vector3 position)
        {
            // Returns the strategy's single shared result object, reset here, so it holds only
            // until the next Apply.
            _applyResult.Reset();
            Vector3 localPosition = Vector3.zero;
            var instance = FindInstance(position, out localPosition);
            if (instance != null)
            {
                // rate is the point's distance from the matching copy's centre as a percent of the
                // half size, taking the smaller of the two axes. The tile takes _type when a 0 to
                // 99 roll exceeds it. At the centre rate is 0 and 99 of 100 rolls succeed; halfway
                // out on x and at the edge on y, rate is 50 and 49 of 100 succeed.
                int rate = (int)(Mathf.Abs(localPosition.x / (instance._size.x / 2)) * 100);
                rate = Mathf.Min((int)(Mathf.Abs(localPosition.y / (instance._size.y / 2)) * 100), rate);
                if (Random.Range(0, 100) > rate)
                {
                    _applyResult.apply = true;
                    _applyResult.type = _type;
                }
            }
            return _applyResult;
        }

        private UndergroundGenerateInstance FindInstance(Vector3 position, out Vector3 local)
        {
            // Checks regions in queue order and each one's three copies, edges included; local
            // becomes the offset from the copy that matched.
            local = Vector3.zero;
            for (int index = 0; index < _instances.Count; ++index)
            {
                UndergroundGenerateInstance instance = _instances[index];
                for (int j = 0; j < instance._positions.Count; ++j)
                {
                    local = position - instance._positions[j];
                    if (local.x >= -instance._size.x / 2 && local.x <= instance._size.x / 2 &&
                        local.y >= -instance._size.y / 2 && local.y <= instance._size.y / 2)
                    {
                        return instance;
                    }
                }
            }
            return null;
        }

        private ApplyResult _applyResult = new ApplyResult();
        public class ApplyResult
        {
            public bool apply = false;
            public bool buff = false;
            public EGroundType type = EGroundType.Empty;

            public void Reset()
            {
                apply = false;
                buff = false;
                type = EGroundType.Empty;
            }
        }
    }

    /// <summary>
    /// Scene component holding the ground prefabs, backgrounds, damage colours and strategy list
    /// set in the inspector.
    /// </summary>
    public class Underground : MonoBehaviour
	{
		[SerializeField]
		List<GameObject> _soilGround;
        [SerializeField]
        List<GameObject> _iceGround;
        [SerializeField]
        List<GameObject> _rockGround;
        [SerializeField]
        List<GameObject> _bombGround;
        [SerializeField]
        List<GameObject> _buffGround;

        [SerializeField]
        GameObject[] _backgrounds = new GameObject[4];

		[SerializeField]
		List<Texture> _goldTexs;

		[SerializeField]
        Color _goodColor;
        [SerializeField]
        Color _damagedColor;
        [SerializeField]
        Color _brokenColor;

		GroundPool _pool = new GroundPool();
		GroundMatrix _groundMatrix = new GroundMatrix();

        [SerializeField]
        List<UndergroundGenerateStrategy> _strategies;

        /// <summary>
        /// Returned when no strategy applies; reused across calls.
        /// </summary>
        UndergroundGenerateStrategy.ApplyResult _strategyApplyResult = new UndergroundGenerateStrategy.ApplyResult();

        [SerializeField]
        Vector2 _buffGenerateDistance;
        /// <summary>
        /// Depth below zero at which the next buff tile goes, and the column index it goes in.
        /// </summary>
        float _nextBuffGenerateDistance;
        int _nextBuffGenerateX;

        void Awake()
        {
            // Registers this component as the Game's Underground.
            MonoSingleton<Game>.Instance.Underground = this;
        }

		public void Init()
		{
            // strategies
            for (int i = 0; i < _strategies.Count; ++i)
            {
                UndergroundGenerateStrategy strategy = _strategies[i];
                strategy.Init();
            }

            // pool
            _pool.AddPrefab(EGroundType.Soil, _soilGround);
            _pool.AddPrefab(EGroundType.Rock, _rockGround);
            _pool.AddPrefab(EGroundType.Bomb, _bombGround);
            _pool.AddPrefab(EGroundType.Ice, _iceGround);
			_pool.AddPrefab(EGroundType.Buff, _buffGround);
			_pool.SetGoldTexs(_goldTexs);
            _pool.SetColor(_goodColor, _damagedColor, _brokenColor);
            _pool.Init();

            _pool.Pregenerate(400);

            // Runs before the first block is generated, so buff placement has a depth to compare
            // with. That block has its top-left at (-10.5, 0) and 20 by 20 cells of size 1, so
            // column centres run from -10 to 9. Strategies have no regions yet at this point.
            GenerateNextBuffPosition();

            // gridmatrix
            _groundMatrix.Init(_pool, this, _backgrounds);

			// generate first
			_groundMatrix.Generate(-10.5f, 0, 20, 20, 1);
		}

        private void GenerateNextBuffPosition()
        {
            // Adds a random step to the depth, then snaps it to one less than a multiple of 20: 45
            // becomes (int)(46 / 20) * 20 - 1 = 39. The column is drawn from 0 to 19, matching a
            // block's 20 columns.
            _nextBuffGenerateDistance += UnityEngine.Random.Range(_buffGenerateDistance.x, _buffGenerateDistance.y);
            _nextBuffGenerateDistance = (int)((_nextBuffGenerateDistance + 1) / 20) * 20 - 1;
            _nextBuffGenerateX = Random.Range(0, 20);
        }

        public void Reset()
        {
            // Clears the buff depth before redrawing it, so placement restarts from the top.
            _nextBuffGenerateDistance = 0;
            _nextBuffGenerateX = 0;
            GenerateNextBuffPosition();
            _groundMatrix.Reset();
            _groundMatrix.Generate(-10.5f, 0, 20, 20, 1);

            for (int i = 0; i < _strategies.Count; ++i)
            {
                UndergroundGenerateStrategy strategy = _strategies[i];
                strategy.Reset();
            }
        }

		public List<Rigid> GetRigidList(Vector3 center, Vector2 size, Transform transform)
		{
			return _groundMatrix.GetRigidList (center, size, transform);
		}

        public GroundGrid.RaycastResult RayCast(Vector3 position, Vector3 direction, float distance)
        {
            return _groundMatrix.RayCast(position, direction, distance);
        }

		public void FrustumCull(Camera camera)
		{
			_groundMatrix.FrustumCull (camera);

            for (int i = 0; i < _strategies.Count; ++i)
            {
                UndergroundGenerateStrategy strategy = _strategies[i];
                strategy.GenerateInstance(camera.transform.position);
            }
		}

        public UndergroundGenerateStrategy.ApplyResult ApplyStrategies(Vector3 position, int x, int y)
        {
            // Starts from the reset shared result; each strategy that applies replaces it, so the
            // last applying strategy in the list wins.
            _strategyApplyResult.Reset();
            UndergroundGenerateStrategy.ApplyResult result = _strategyApplyResult;
            for (int i = 0; i < _strategies.Count; ++i)
            {
                UndergroundGenerateStrategy strategy = _strategies[i];
                UndergroundGenerateStrategy.ApplyResult strategyResult = strategy.Apply(position);
                if (strategyResult.apply)
                {
                    result = strategyResult;
                }
            }

            // x is a column index within a block, so any block's matching column can take the
            // buff; the first qualifying cell takes it and the depth then advances.
            if(position.y <= - _nextBuffGenerateDistance)
            {
                if( x == _nextBuffGenerateX)
                {
                    // This may write into a strategy's own shared result, which that strategy's
                    // next Apply resets.
                    result.apply = true;
                    result.type = EGroundType.Buff;
                    GenerateNextBuffPosition();
                    MonoSingleton<UIController>.Instance.EnableBuffMarker(position);
                }
            }

            return result;
        }
	}
}
