/*
 * Holds the inspector-set tuning for a run and turns positions and counts into game values. Depth
 * gives a level, GetLevel, which scales block HP, bomb damage and bomb rate. The gold-factor step
 * also awards diamonds every so many units of vertical travel. Start loads the saved GameData,
 * clears its per-run totals and then notifies UIController. Gear and price tables are looked up by
 * level or count, some clamped to their last entry and some not, and several properties only
 * forward to the GameStateMachine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Digger
{
    public class Game : MonoSingleton<Game>
    {
        [SerializeField]
        float _collisionDetectDistance = 1f;
        [SerializeField]
        GameStateMachine _stateMachine;
        [SerializeField]
        float _soilHp = 3;
        [SerializeField]
        float _rockHp = 10;
        [SerializeField]
        float _iceHp = 5;
        [SerializeField]
        float _bombDamage = 1;
        [SerializeField]
        float _collisionDamage = 2;
        [SerializeField]
        float _levelUpDistance = 100;
        [SerializeField]
        float _soilLevelupFactor = 0.1f;
        [SerializeField]
        float _iceLevelupFactor = 0.1f;
        [SerializeField]
        float _rockLevelupFactor = 0.1f;
        [SerializeField]
        float _bombLevelupFactor = 0.1f;
        [SerializeField]
        float _goldLevelUpFactor = 0.1f;
        [SerializeField]
        float _goldFactorLevelupDistance = 400;
        [SerializeField]
        int _diamondAmount = 2;
        
        /// <summary>
        /// Tables indexed by level or count; see each getter for whether the index is clamped.
        /// </summary>
        [SerializeField]
        List<int> _goldToLevelUp;
        [SerializeField]
        List<float> _drillerAttribute;
        [SerializeField]
        List<float> _rocketAttribute;
        [SerializeField]
        List<float> _waterAttribute;
        [SerializeField]
        List<float> _layserAttribute;
        [SerializeField]
        List<float> _heatPerSec_Driller;
        [SerializeField]
        List<float> _heatPerSec_Rocket;
        [SerializeField]
        List<float> _heatPerSec_Layser;
        [SerializeField]
        List<float> _drillerWeight;
        [SerializeField]
        List<float> _watercoolWeight;
        [SerializeField]
        List<float> _layserWeight;
        [SerializeField]
        List<float> _speedLevel;
        [SerializeField]
        List<float> _speedFactor;
        [SerializeField]
        float _layserRadius;
        [SerializeField]
        float _layserRotationSpeed;
        [SerializeField]
        float _layserMaxRotation;
        [SerializeField]
        List<int> _bombRate;
        [SerializeField]
        int _goldRate;
        [SerializeField]
        UpgradePriceInfo _upgradePriceInfo;
        [SerializeField]
        List<int> _revivePriceGold;
        [SerializeField]
        List<int> _revivePriceDiamond;
        [SerializeField]
        List<int> _superModePrices;
        [SerializeField]
        GameDataManager _gameDataManager;
        [SerializeField]
        RewardItemUIManager _rewardItemUIMgr;
        GameData _gameData;
        Tutorial _tutorial;


        public UpgradePriceInfo UpgradePriceInfo { get { return _upgradePriceInfo; } }
        public GameStateMachine GameStateMachine { get { return _stateMachine; } }
        /// <summary>
        /// Write-only; the value is stored on the state machine, not here.
        /// </summary>
        public Underground Underground { set { _stateMachine.Underground = value; } }
        public Digger Digger { get { return _stateMachine.Digger; } set { _stateMachine.Digger = value; } }
        public Tutorial Tutorial { get { return _tutorial; } set { _tutorial = value; } }
        public List<float> SpeedLevel { get { return _speedLevel; } }

        public float GetSoilHP(Vector3 position)
        {
            int level = GetLevel(position);
            // Base HP grows linearly with depth level: with 3 HP, factor 0.1 and level 2 this is 3
            // + 2 * 0.1 * 3 = 3.6.
            return _soilHp + level * _soilLevelupFactor * _soilHp;
        }

        public float GetRockHP(Vector3 position)
        {
            int level = GetLevel(position);
            return _rockHp + level * _rockLevelupFactor * _rockHp;
        }

        public float GetIceHP(Vector3 position)
        {
            int level = GetLevel(position);
            return _iceHp + level * _iceLevelupFactor * _iceHp;
        }

        public float CollisionDamage { get { return _collisionDamage; } }


        public CameraSync CameraSync { set { _stateMachine.CameraSync = value; } }
        public float LayserRadius { get { return _layserRadius; } }
        public float LayserRotationSpeed { get { return _layserRotationSpeed; } }
        public float LayserMaxRotation { get { return _layserMaxRotation; } }
        public GameData GameData { get { return _gameData; } }
        public RewardItemUIManager RewardItemUIManager { get {return _rewardItemUIMgr;} }


        void Start()
        {
            Application.targetFrameRate = 30;

            // Order matters here. _gameData only exists after Load, and Reset banks any leftover
            // per-run gold into the saved balance and zeroes the per-run counters before
            // UIController is told the data is ready.
            _gameDataManager.Load();
            _gameData = _gameDataManager.gameData;
            _gameData.Reset();

            UIController.Instance.OnDataReady();            
            _stateMachine.CollisionDetectDistance = _collisionDetectDistance;
        }

        public void Save()
        {
            _gameDataManager.Save();
        }

        public int GetLevel(Vector3 position)
        {
            // Level rises as y falls, so y = -250 with 100 per level gives 2; the cast truncates
            // toward zero, so y = 50 gives 0 and y = 150 gives -1.
            return (int)(-position.y / _levelUpDistance);
        }

        public void UpdateGold(int number)
        {
            _gameData.AddGold(number);   
        }

        public Vector3 UpdateGoldFactorLevel(Vector3 position,Vector3 lastPosition)
        {
            // Absolute depth picks the gold factor level: y = -520 with 400 per level gives 1,
            // passed on as 0.1 with the default step.
            int level = (int)(Mathf.Abs(position.y)/_goldFactorLevelupDistance);
            _gameData.SetGoldFactor(level * _goldLevelUpFactor);
            // lastPosition marks where diamonds were last awarded, and the caller must keep the
            // returned vector. From y = -100 to y = -520 the gap is 420, so diamonds are added and
            // the current position becomes the new marker; otherwise the old marker comes back
            // unchanged.
            if (Mathf.Abs(position.y-lastPosition.y) >= _goldFactorLevelupDistance)
            {
                _gameData.AddDiamond(_diamondAmount);
                return position;
            }
            else
            {
                return lastPosition;
            }
        }

        public float GetGlodFactorLevel()
        {
            return _gameData.GetGoldFactor();
        }

        public int GetGoldToLevelUp(int level)
        {
            // Levels past the table reuse its last value; a negative level is not clamped and an
            // empty list throws.
            int index = level >= _goldToLevelUp.Count ? _goldToLevelUp.Count - 1 : level;
            return _goldToLevelUp[index];
        }

        public float GetDrillerAttribute(int level)
        {
            // These per-level getters index directly, so a level outside the list throws
            // ArgumentOutOfRangeException.
            return _drillerAttribute[level];
        }

        public float GetRokectAttribute(int level)
        {
            return _rocketAttribute[level];
        }

        public float GetLayserAttribute(int level)
        {
            return _layserAttribute[level];
        }

        public float GetWatercoolAttribute(int level)
        {
            return _waterAttribute[level];
        }

        public float GetHeatPerSecDriller(int level)
        {
            return _heatPerSec_Driller[level];
        }

        public float GetHeatPerSecRocket(int level)
        {
            return _heatPerSec_Rocket[level];
        }

        public float GetHeatPerSecLayser(int level)
        {
            return _heatPerSec_Layser[level];
        }

        public float GetDrillerWeight(int level)
        {
            return _drillerWeight[level];
        }

        public float GetLayserWeight(int level)
        {
            return _layserWeight[level];
        }

        public float GetWatercoolWeight(int level)
        {
            return _watercoolWeight[level];
        }

        public float GetSpeedFactor(int level)
        {
            return _speedFactor[level];
        }

        public int GetBombRate(Vector3 position)
        {
            int level = GetLevel(position);
            // Depth level is clamped to the last rate, so levels beyond the table share the
            // deepest value.
            int index = level >= _bombRate.Count ? _bombRate.Count - 1 : level;
            return _bombRate[index];
        }

        public float GetBombDamage(Vector3 position)
        {
            int level = GetLevel(position);
            // Scales without a cap: 1 damage, factor 0.1 and level 5 give 1.5.
            return _bombDamage + level * _bombLevelupFactor * _bombDamage;
        }

        public int GetGoldRate()
        {
            return _goldRate;
        }

        public int GetRevivePriceGold(int count)
        {
            // Revive counts past the table keep charging the last listed price.
            count = count >= _revivePriceGold.Count ? _revivePriceGold.Count - 1 : count;
            return _revivePriceGold[count];
        }

        public int GetRevivePriceDiamond(int count)
        {
            count = count >= _revivePriceDiamond.Count ? _revivePriceDiamond.Count - 1 : count;
            return _revivePriceDiamond[count];
        }

        public bool IsFirstLaunch()
        {
            return _gameDataManager.isFirstLaunch;
        }

        public float GetSuperModeFactor(Vector3 position)
        {
            int level = GetLevel(position);
            float[] factors = new float[] { _soilLevelupFactor, _iceLevelupFactor, _rockLevelupFactor  };
            // Takes the largest of the soil, ice and rock factors and adds a base of 2; with all
            // three at 0.1 and level 3 the result is 0.3 + 2 = 2.3.
            float maxFactor = Mathf.Max(factors);
            return maxFactor*level+2;
        }

        public int GetSuperModePrice(int count)
        {
            // Same clamp as the revive prices, written with the comparison reversed.
            int index = count < _superModePrices.Count ? count : _superModePrices.Count - 1;
            return _superModePrices[index];
        }
    }


}
