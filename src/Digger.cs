/*
 * Runs the player's digging vehicle. The vehicle is a set of gear slots found on child objects,
 * and the gears in occupied slots add up to power, weight, cooling and heat rates. A caller drives
 * it: UpdateMovement steers and sinks it, UpdateHeat reports overheating, SetCollisionData and
 * HandleCollision feed it contacts, and GameUpdate fires lasers, digs, checks level-up, ticks
 * super mode and the active buff, then snapshots the transform for ApplyLastFrameTransform.
 * Levelling up offers free neighbour slots, and OnLevelUpOver recomputes every layout-derived
 * value. Buff ground replaces the single active buff, which changes damage, gold, power or cooling
 * until Buff.OnUpdate ends it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Digger
{
public class Digger : MonoBehaviour 
{
	[SerializeField]
	private float _maxHeat;
	[SerializeField]
	private float _maxSpeed;
	[SerializeField]
	private float _rotationSpeed = 0.5f;
	[SerializeField]
	private List<GameObject> _driller;
	[SerializeField]
	private List<GameObject> _waterCold;
	[SerializeField]
	private List<GameObject> _rocket;
	[SerializeField]
	private List<GameObject> _layser;
	[SerializeField]
	private float _superModeCD;
	[SerializeField]
	private float _superModeDuration;
	[SerializeField]
	private bool _lockHP;
	[SerializeField]
	private GameObject _superModeFX;
	[SerializeField]
	private ParticleSystem _debuffFX;
	[SerializeField]
	private ParticleSystem _goldBuffFX;
	[SerializeField]
	private ParticleSystem _diamondFX;
	[SerializeField]
	private ParticleSystem _superModeBuffFX;
	[SerializeField]
	private ParticleSystem _superModeDebuffFX;

	/// <summary>
	/// Set only by the UI left/right events; when both are held, UpdateMovement gives left
	/// priority.
	/// </summary>
	private bool _leftDown;
	private bool _rightDown;
	private bool _reverseRotation;
	/// <summary>
	/// Derived in InitAttributes from the power-weight difference; super mode doubles it only at
	/// use.
	/// </summary>
	private float _moveSpeed;
	private float _heatPerSec;
	private float _waterCool;
	/// <summary>
	/// Rises by net heat rate per second and by bomb damage; UpdateHeat compares it with _maxHeat.
	/// </summary>
	private float _heat;
	private List<GearSlot> _gearSlots = new List<GearSlot> ();
	/// <summary>
	/// Snapshot taken at the end of GameUpdate and restored by ApplyLastFrameTransform.
	/// </summary>
	private Vector3 _lastPosition = Vector3.zero;
	private Quaternion _lastRotation = Quaternion.identity;
	private Vector3 _defaultPosition = Vector3.zero;
	private Quaternion _defaultRotation = Quaternion.identity;
	/// <summary>
	/// Clones of the current contacts; _collisionDataCach holds the previous call's set so
	/// HandleDig can tell new contacts from lasting ones.
	/// </summary>
	private List<RigidCollisionData> _collisionData = new List<RigidCollisionData> ();
	private List<RigidCollisionData> _collisionDataCach = new List<RigidCollisionData> ();
	/// <summary>
	/// Grounds already destroyed in the current update, so laser, drill and dig passes never
	/// destroy the same ground twice; cleared in GameUpdate.
	/// </summary>
	private List<Ground> _groundDestroyList = new List<Ground> ();
	/// <summary>
	/// Gold collected toward the next level; reset to 0 on level-up, so any excess is dropped.
	/// </summary>
	private float _gold;
	private int _level;
	/// <summary>
	/// Tilt in Euler degrees around z, kept within -45 to 45.
	/// </summary>
	private float _rotation;
	private float _lastRotationAngle;
	/// <summary>
	/// Footprint of occupied slots in slot-local coordinates, rebuilt by InitSize.
	/// </summary>
	private Vector2 _size = Vector2.zero;
	private Vector3 _center = Vector3.zero;
	private float _weight;
	private float _power;
	/// <summary>
	/// Multipliers set to 0.5 or 1.5 by a driller or laser buff and reset to 1 by Uninstall.
	/// </summary>
	private float _drillerDamageFactor = 1.0f;
	private float _layserDamageFactor = 1.0f;
	private bool _superMode;
	private bool _superModeCoolDown;
	private float _superModeTimer;
	private float _superModeCDTimer;
	private bool _dead;
	/// <summary>
	/// At most one buff is active; installing a new one uninstalls the old first.
	/// </summary>
	private Buff _buff;
	private System.Action _onAddGear;

	public int Level { get { return _level; } }

	/// <summary>
	/// Both lists are reused on every call, so a returned list is cleared and refilled by the next
	/// call.
	/// </summary>
	private List<Rigid> _rigidList = new List<Rigid> ();
	private List<Rigid> _damageRigidList = new List<Rigid>();

	private void Awake()
	{
		// Registers with the Game singleton early so other components can reach the digger through
		// Game.Instance.
		Game.Instance.Digger = this;
	}

	private void Start()
	{
		// All effects start off and play only when a buff or super mode turns them on.
		_superModeFX.SetActive (false);

		_debuffFX.Stop ();
		_goldBuffFX.Stop ();
		_diamondFX.Stop ();
		_superModeBuffFX.Stop ();
		_superModeDebuffFX.Stop ();

		// Slots are gathered once from the hierarchy; every later pass walks this list.
		_gearSlots.AddRange (GetComponentsInChildren<GearSlot> ());
		UIController.Instance._leftEvent.AddListener (OnLeft);
		UIController.Instance._rightEvent.AddListener (OnRight);
		// The reverse-steering toggle takes effect at once and is saved straight away.
		UIController.Instance._onRotationReverseToggle.AddListener ((bool value) =>
			{
				_reverseRotation = value;
				Game.Instance.GameData.SetReverseRotation(value);
				Game.Instance.Save();
			});

		_lastPosition = transform.position;
		_lastRotation = transform.rotation;
		// The default pose is what Reset restores.
		_defaultPosition = transform.position;
		_defaultRotation = transform.rotation;

		// InitGearSlot builds the neighbour graph that InitSize reads, and initialises occupied
		// slots before InitAttributes sums them.
		InitGearSlot ();
		InitAttributes (false);

		InitSize ();
	}

	public void Init()
	{
		// Loads the saved reverse-steering choice.
		_reverseRotation = Game.Instance.GameData.GetReverseRotation ();
	}

	private void InitAttributes(bool ingame)
	{
		_weight = CollectWeight ();
		_power = CollectAttribute (EGearType.Rocket);
		_waterCool = CollectAttribute (EGearType.WaterCool);
		_heatPerSec = CollectHeat ();

		var speedLevel = Game.Instance.SpeedLevel;

		float diff = _power - _weight;
		// Takes the first tier whose threshold the power-weight difference reaches. With
		// thresholds [10, 0, -10] and diff 5, index 0 fails and index 1 sets _moveSpeed to
		// GetSpeedFactor(1) * _maxSpeed. If no tier matches, _moveSpeed keeps its previous value.
		for (int i = 0; i < speedLevel.Count; ++i) 
		{
			if (diff >= speedLevel [i]) 
			{
				_moveSpeed = Game.Instance.GetSpeedFactor (i) * _maxSpeed;
				break;
			}
		}

		// Start and Reset pass false, so the tips appear only after a level-up.
		if (!ingame) 
		{
			return;
		}

		if (_heatPerSec > _waterCool) 
		{
			UIController.Instance.ShowOverHeatTip ();
		} 
		else 
		{
			UIController.Instance.HideOverHeatTip ();
		}

		if (_power < _weight) 
		{
			UIController.Instance.ShowOverWeightTip ();
		} 
		else
		{
			UIController.Instance.HideOverWeightTip ();
		}
	}

	public void Reset()
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			slot.Reset ();
		}
		_leftDown = false;
		_rightDown = false;
		_collisionData.Clear ();
		_gold = 0.0f;
		_level = 0;
		_rotation = 0.0f;
		_lastRotationAngle = 0.0f;
		_heat = 0.0f;
		transform.position = _defaultPosition;
		transform.rotation = _defaultRotation;
		// Rebuilding slots and attributes before the buff is uninstalled lets Uninstall recollect
		// unscaled power and cooling from the reset layout.
		InitGearSlot ();
		InitAttributes (false);
		_dead = false;
		_superMode = false;
		_superModeCoolDown = false;
		_superModeFX.SetActive (false);
		UIController.Instance.EnableSuperMode (true);

		if (_buff != null) 
		{
			Uninstall (_buff);
			_buff = null;
		}
		
		// Turns off the slot highlight mask that OnLevelUp may have left on.
		Shader.DisableKeyword ("MASK_CONTROL_ON");
		Shader.EnableKeyword ("MASK_CONTROL_OFF");
	}

	public float UpdateMovement()
	{
		int rotationFactor = _reverseRotation ? -1 : 1;

		if (_leftDown) 
		{
			// _rotationSpeed is in degrees per second; with 0.5 and a 0.02 s frame, the tilt
			// changes by 0.01 degrees.
			_rotation -= _rotationSpeed * Time.deltaTime * rotationFactor;
		} 
		else if (_rightDown) 
		{
			_rotation += _rotationSpeed * Time.deltaTime * rotationFactor;
		}
		_rotation = Mathf.Clamp (_rotation, -45.0f, 45.0f);

		transform.rotation = Quaternion.Euler (new Vector3(0.0f, 0.0f, _rotation));
		// At 0 degrees the digger sinks straight down; tilting turns part of the motion sideways.
		Vector3 down = -transform.up;
		Vector3 pos = transform.position;
		float moveSpeed = _moveSpeed;
		if (_superMode) 
		{
			moveSpeed *= 2;
		}
		pos += down * moveSpeed * Time.deltaTime;
		// z is pinned to the gear layer so motion stays in the 2D plane.
		pos.z = Depth._GEAR_DEPTH;
		transform.position = pos;

		return -transform.position.y;
	}

	public bool UpdateHeat()
	{
		// With _lockHP set, heat never rises and overheating never happens.
		if (_lockHP) 
		{
			return false;
		}

		// Net rate is heat minus cooling. With 3 and 1 and a max of 10, heat reaches the limit in
		// 5 s from zero; it never drops below 0.
		_heat += (_heatPerSec - _waterCool) * Time.deltaTime;
		_heat = Mathf.Max (0, _heat);

		UIController.Instance.SetHeat (_heat, _maxHeat);

		return _heat >= _maxHeat;
	}

	public void GameUpdate(Underground underground)
	{
		// Lasers run first so grounds they destroy are in _groundDestroyList before HandleDig
		// checks it.
		UpdateLayser (underground);
		HandleDig ();
		HandleLevelUp ();
		UpdateSuperMode ();
		// The destroy list lives only for this update.
		_groundDestroyList.Clear ();

		_lastPosition = transform.position;
		_lastRotation = transform.rotation;
		_lastRotationAngle = _rotation;
		if (_buff != null) 
		{
			// OnUpdate returning true means the buff has run out.
			if (_buff.OnUpdate ()) 
			{
				Uninstall (_buff);
				_buff = null;
			}
		}
	}

	public void Revive()
	{
		// Clears heat and revives only occupied slots.
		_heat = 0.0f;
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy)
				slot.Revive ();
		}

		_dead = false;
	}

	public void Die()
	{
		
		// Plays the explosion sound, then lets each occupied slot run its death handling.
		Audio.Instance.PlayBGMExplode ();
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy)
				slot.Die ();
		}

		_dead = true;
	}

	void OnLeft(bool isDown)
	{
		_leftDown = isDown;
	}

	void OnRight(bool isDown)
	{
		_rightDown = isDown;
	}

	public List<Rigid> GetRigidList()
	{
		_rigidList.Clear ();
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy)
				_rigidList.Add(slot.Rigid);
		}
		return _rigidList;
	}

	public List<Rigid> GetDamageRigidList()
	{
		_damageRigidList.Clear ();
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy && slot.Gear._type == EGearType.Driller)
				_damageRigidList.Add(slot.DamageRigid);
		}
		return _damageRigidList;
	}

	public void HandleCollision(List<RigidCollisionData> collisionDatas)
	{
		Vector3 diggerPos = transform.position;
		Quaternion diggerRotation = transform.rotation;
		if (collisionDatas.Count > 0)
		{
			for (int i = 0; i < collisionDatas.Count; ++i)
			{
				RigidCollisionData data = collisionDatas [i];
				Vector3 normal;
				float offset;
				data.CaculateCollisionNormalAndOffset (out normal, out offset);

				diggerPos.x += normal.x * (offset + 0.002f);
				diggerPos.y += normal.y * (offset + 0.002f);
			}
		}
		transform.position = diggerPos;
		transform.rotation = diggerRotation;
	}

	public void ApplyLastFrameTransform()
	{
		transform.position = _lastPosition;
		transform.rotation = _lastRotation;
		_rotation = _lastRotationAngle;
	}

	public void HandleDamage(List<RigidCollisionData> damageCollisionData)
	{
		for (int i = 0; i < damageCollisionData.Count; ++i) 
		{
			RigidCollisionData data = damageCollisionData [i];
			var gearRigid = data._rigid1;
			var groundRigid = data._rigid2;
			var gear = (Gear)gearRigid._owner;
			var ground = (Ground)groundRigid._owner;
			//avoid destroy 2 times
			if (_groundDestroyList.Contains (ground)) 
			{
				continue;
			}
			// Damage per second is gear attribute times the super-mode factor times the driller
			// buff. For example, 10 * 1.5 at 0.02 s deals 0.3.
			float attribute = gear._attribute;
			if (_superMode) 
			{
				attribute *= Game.Instance.GetSuperModeFactor (transform.position);
			}
			attribute *= _drillerDamageFactor;
			bool destroyed = ground.OnDamage (attribute * Time.deltaTime);
			if (destroyed) 
			{
				_groundDestroyList.Add (ground);

				if (ground._gold) 
				{
					// The gold factor counts toward levelling; the game total grows by 1 per gold
					// block.
					_gold += Game.Instance.GameData.GetGoldFactor ();
					Game.Instance.UpdateGold (1);
					Audio.Instance.PlayBGMGetGold ();
				}
				else if (ground._type == EGroundType.Bomb) 
				{
					//bomb
					float damage = ground._damge;
					if (_superMode) 
					{
						damage *= 0.5f;
					}
					_heat += damage;
				}
				else if (ground._type == EGroundType.Buff) 
				{
					// A new buff replaces the current one.
					if (_buff != null) 
					{
						Uninstall (_buff);
					}
					_buff = Buff.GenerateRandomBuff (_gearSlots);
					InstallBuff (_buff);
				}
			}
		}
	}

	public void UpdateLayser(Underground underground)
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Gear._type == EGearType.Layser) 
			{
				var layser = (LayserUpdator)slot.Gear._updator;
				layser.Update ();
				Vector3 direction = layser.GetDirection ();
				Vector3 worldPosition = slot.Gear._rigid.GetWorldPosition ();
				var rayCastResult = underground.RayCast (worldPosition, direction, layser._radius);
				var visual = slot.Visual.GetComponent<LayserVisual> ();
				var lineRenderer = visual.GetLineRenderer ();
				var lineEnd = visual.GetLayserHead ();
				// The beam is drawn at the laser depth, in front of the gear layer.
				worldPosition.z = Depth._LAYSER_DEPTH;
				rayCastResult.position.z = Depth._LAYSER_DEPTH;
				lineRenderer.SetPosition (0, worldPosition);
				lineRenderer.SetPosition (1, rayCastResult.position);
				lineEnd.gameObject.SetActive (true);
				lineEnd.transform.position = rayCastResult.position;
				if (rayCastResult.ground != null) 
				{
					float damage = slot.Gear._attribute;
					if(_superMode)
					{
						damage *= Game.Instance.GetSuperModeFactor (transform.position);
					}
					damage *= _layserDamageFactor;
					// Laser kills take the same gold and buff paths as the drill, but they play no
					// gold sound and bombs add no heat.
					bool destroyed = rayCastResult.ground.OnDamage (damage * Time.deltaTime);
					if (destroyed) 
					{
						_groundDestroyList.Add (rayCastResult.ground);

						if (rayCastResult.ground._gold) 
						{
							_gold += Game.Instance.GameData.GetGoldFactor ();
							Game.Instance.UpdateGold (1);
						} 
						else if (rayCastResult.ground._type == EGroundType.Buff) 
						{
							if (_buff != null) 
							{
								Uninstall (_buff);
							}
							_buff = Buff.GenerateRandomBuff (_gearSlots);
							InstallBuff (_buff);
						}
					}
				}
			}
		}
	}

	public void HandleDig()
	{
		for (int i = 0; i < _collisionData.Count; ++i) 
		{
			RigidCollisionData data = _collisionData [i];
			var groundRigid = data._rigid2;
			var ground = (Ground)groundRigid._owner;

			if (_groundDestroyList.Contains (ground)) 
			{
				continue;
			}
			bool destroyed = ground.OnCollisionDamage (Game.Instance.CollisionDamage * Time.deltaTime);
			if (destroyed) 
			{
				// A destroyed ground is removed only while the player steers or when the contact
				// is new since the previous call. Otherwise a lasting contact stays in place.
				if (_leftDown || _rightDown || !CollisionDataCachContains (groundRigid)) 
				{
					_groundDestroyList.Add (ground);
					ground.Destroy ();
				}
			}
		}
	}

	public void SetCollisionData(List<RigidCollisionData> collisionDatas)
	{
		for (int i = 0; i < _collisionDataCach.Count; ++i) 
		{
			RigidCollisionData data = _collisionDataCach [i];
			RigidCollisionData.Destroy (data);
		}
		_collisionDataCach.Clear ();

		for (int i = 0; i < _collisionData.Count; ++i) 
		{
			RigidCollisionData data = _collisionData [i];
			_collisionDataCach.Add (data);
		}
		_collisionData.Clear ();

		for (int i = 0; i < collisionDatas.Count; ++i) 
		{
			RigidCollisionData data = collisionDatas [i];
			_collisionData.Add (RigidCollisionData.Clone (data));
		}
	}

	public bool CollisionDataCachContains(Rigid rigid)
	{
		for (int i = 0; i < _collisionDataCach.Count; ++i) 
		{
			RigidCollisionData data = _collisionDataCach [i];
			if (data._rigid2 == rigid) 
			{
				return true;
			}
		}
		return false;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	#region utilities
	private float CollectAttribute(EGearType type)
	{
		float v = 0.0f;
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			GearSlot slot = _gearSlots [i];
			if (slot.Occupy) 
			{
				Gear gear = slot.Gear;
				if (gear._type == type) 
				{
					v += gear._attribute;
				}
			}
		}
		return v;
	}
	private float CollectHeat()
	{
		float v = 0.0f;
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			GearSlot slot = _gearSlots [i];
			if (slot.Occupy) 
			{
				Gear gear = slot.Gear;
				v += gear._heatPerSec;
			}
		}
		return v;
	}
	private float CollectWeight()
	{
		float v = 0.0f;
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			GearSlot slot = _gearSlots [i];
			if (slot.Occupy) 
			{
				Gear gear = slot.Gear;
				v += gear._weight;
			}
		}
		return v;
	}

	#endregion

	public GameObject CreateGearVisual(EGearType type, GearSlot slot)
	{
		GameData data = Game.Instance.GameData;
		GameObject result = null;
		switch (type) 
		{
		case EGearType.Driller:
			result = Instantiate (_driller [data._drillerLevel]);
			break;
		case EGearType.Layser:
			result = Instantiate (_layser [data._layserlevel]);
			break;
		case EGearType.Rocket:
			result = Instantiate (_rocket [data._rocketLevel]);
			break;
		case EGearType.WaterCool:
			result = Instantiate (_waterCold [data._watercoolLevel]);
			break;
		}
		result.transform.parent = slot.transform;
		result.transform.localPosition = Vector3.zero;
		result.transform.localRotation = Quaternion.identity;

		return result;
	}

	private void HandleLevelUp()
	{
		// Compares truncated gold: 4.9 against a requirement of 5 counts as 4 and does not level
		// up.
		int toGold = Game.Instance.GetGoldToLevelUp (_level);
		UIController.Instance.SetGold ((int)_gold, toGold);

		if ((int)_gold >= toGold) 
		{
			_gold = 0;
			_level++;
			Game.Instance.GameStateMachine.OnLevelUp ();
		}
	}

	public void OnLevelUp()
	{
		//gen available slots
		var list = new List<GearSlot> ();
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy) 
			{
				if (slot.Gear._type != EGearType.Driller && slot._down != null && !slot._down.Occupy && !list.Contains (slot._down)) 
				{
					list.Add (slot._down);
				}
				if (slot._up != null && !slot._up.Occupy && !list.Contains (slot._up)) 
				{
					list.Add (slot._up);
				}
				if (slot.Gear._type != EGearType.Driller && slot._left != null && !slot._left.Occupy && !list.Contains (slot._left)) 
				{
					list.Add (slot._left);
				}
				if (slot.Gear._type != EGearType.Driller && slot._right != null && !slot._right.Occupy && !list.Contains (slot._right)) 
				{
					list.Add (slot._right);
				}
			}
		}
		//set shader intensity
		if (list.Count > 0) 
		{
			// Switches on the global mask that highlights the offered slots.
			Shader.EnableKeyword ("MASK_CONTROL_ON");
			Shader.DisableKeyword ("MASK_CONTROL_OFF");
			Shader.SetGlobalFloat ("_MASK_Ref", 0.5f);
			Shader.SetGlobalFloat ("_MASK_Value", 0.3f);

			for (int i = 0; i < list.Count; ++i) 
			{
				// Every offered slot reports a placed gear through OnAddGear.
				list [i].SetAddGearListener (OnAddGear);
			}
			UIController.Instance.ShowSlotButtons (list);
		}
		else 
		{
			// With nothing to offer, the level-up ends at once.
			OnLevelUpOver ();
		}
	}

	public void SetAddGearListener (System.Action listener)
	{
		_onAddGear = listener;
	}

	void OnAddGear()
	{
		if (_onAddGear != null) 
		{
			_onAddGear ();
		}
	}

	/// <summary>
	/// Recomputes everything that depends on the part layout after a part is added. Any active buff
	/// is then redrawn on the new part set, and a rocket or cooling buff scales the new sums that
	/// InitAttributes took.
	/// </summary>
	public void OnLevelUpOver()
	{
		Shader.DisableKeyword ("MASK_CONTROL_ON");
		Shader.EnableKeyword ("MASK_CONTROL_OFF");
		// The level has changed, so the gold display needs the new requirement.
		int toGold = Game.Instance.GetGoldToLevelUp (_level);
		UIController.Instance.SetGold ((int)_gold, toGold);
		InitAttributes (true);
		SetRocketFire ();
		InitSize ();
		GearBuffInit ();
		Game.Instance.GameStateMachine.OnLevelUpOver ();
	}

	private void GearBuffInit()
	{
		if (_buff == null) 
		{
			return;
		}

		switch (_buff._type) 
		{
		case EBuff.Driller:
			if (_buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Driller);
			} 
			else 
			{
				ShowGearBuff (true, EGearType.Driller);
			}
			break;
		case EBuff.Gold:
			if (_buff._inverse) 
			{
				_debuffFX.Play ();
			} 
			else 
			{
				_goldBuffFX.Play ();
			}
			break;
		case EBuff.Layser:
			if (_buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Layser);
			} 
			else 
			{
				ShowGearBuff (true, EGearType.Layser);
			}
			break;
		case EBuff.Rocket:
			if (_buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Rocket);
				_power = CollectAttribute (EGearType.Rocket) * 0.5f;
			} 
			else 
			{
				ShowGearBuff (true, EGearType.Rocket);
				_power = CollectAttribute (EGearType.Rocket) * 1.5f;
			}
			break;
		case EBuff.Watercool:
			if (_buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.WaterCool);
				_waterCool = CollectAttribute (EGearType.WaterCool) * 0.5f;
			} 
			else 
			{
				ShowGearBuff (true, EGearType.WaterCool);
				_waterCool = CollectAttribute (EGearType.WaterCool) * 1.5f;
			}
			break;
		}
	}

	private void InitGearSlotGraph()
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			for (int j = i + 1; j < _gearSlots.Count; ++j) 
			{
				var otherSlot = _gearSlots [j];
				if (Mathf.Approximately (slot.transform.localPosition.x, otherSlot.transform.localPosition.x)) 
				{
					float offsetY = slot.transform.localPosition.y - otherSlot.transform.localPosition.y;
					if (Mathf.Approximately (Mathf.Abs (offsetY), (slot.Size.y + otherSlot.Size.y) * 0.5f)) 
					{
						// Positive offsetY means slot is above. With y values 1 and 0 and heights
						// 1, the offset equals (1 + 1) / 2, so slot._down becomes the other slot.
						if (offsetY > 0) 
						{
							slot._down = otherSlot;
							otherSlot._up = slot;
						}
						else 
						{
							slot._up = otherSlot;
							otherSlot._down = slot;
						}
					}
				}
				else if (Mathf.Approximately (slot.transform.localPosition.y, otherSlot.transform.localPosition.y)) 
				{
					float offsetX = slot.transform.localPosition.x - otherSlot.transform.localPosition.x;
					if (Mathf.Approximately (Mathf.Abs (offsetX), (slot.Size.x + otherSlot.Size.x) * 0.5f)) 
					{
						// Positive offsetX means slot lies to the right, so the other slot is its
						// left neighbour.
						if (offsetX > 0) 
						{
							slot._left = otherSlot;
							otherSlot._right = slot;
						}
						else 
						{
							slot._right = otherSlot;
							otherSlot._left = slot;
						}
					}
				}
			}
		}
	}

	private void InitSize ()
	{
		Vector2 xMinMax = new Vector2 (float.PositiveInfinity, float.NegativeInfinity);
		Vector2 yMinMax = new Vector2 (float.PositiveInfinity, float.NegativeInfinity);

		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			if (slot.Occupy) 
			{
				if (slot._left == null || !slot._left.Occupy) 
				{
					xMinMax.x = Mathf.Min (slot.transform.localPosition.x, xMinMax.x);
				}
				if (slot._right == null || !slot._right.Occupy) 
				{
					xMinMax.y = Mathf.Max (slot.transform.localPosition.x, xMinMax.y);
				}
				if (slot._up == null || !slot._up.Occupy) 
				{
					yMinMax.y = Mathf.Max (slot.transform.localPosition.y, yMinMax.y);
				}
				if (slot._down == null || !slot._down.Occupy) 
				{

					yMinMax.x = Mathf.Min (slot.transform.localPosition.y, yMinMax.x);
				}
			}
		}
		// Adds 1 for the half slot beyond each outermost centre. Occupied x values 0 and 1 with y
		// 0 give size (2, 1) and centre (0.5, 0). With no occupied slots the infinities make both
		// values non-finite.
		_size.x = xMinMax.y - xMinMax.x + 1.0f;
		_size.y = yMinMax.y - yMinMax.x + 1.0f;
		_center.x = (xMinMax.y + xMinMax.x) / 2;
		_center.y = (yMinMax.y + yMinMax.x) / 2;
	}

	private void InitGearSlot()
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			// Every slot gets the digger reference, but only occupied ones are initialised.
			slot.Digger = this;
			if (!slot.Occupy)
				continue;
			slot.Init ();
		}

		InitGearSlotGraph ();
		SetRocketFire ();
	}

	private void SetRocketFire()
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			var slot = _gearSlots [i];
			slot.Digger = this;
			if (!slot.Occupy)
				continue;
			slot.SetRocketFire ();
		}
	}


	public Vector2 GetSize()
	{
		return _size;
	}

	public Vector3 GetCenter()
	{
		return _center;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(GetCenter (), new Vector3 (_size.x + 2.0f, _size.y + 2.0f, 0.0f));
	}

	public bool SuperMode()
	{
		return _superMode;
	}

	public bool SuperModeCoolDown()
	{
		return !_superModeCoolDown;
	}

	public void EnableSuperMode()
	{
		_superMode = true;
		_superModeTimer = _superModeDuration;
		_superModeCDTimer = _superModeCD;
		_superModeCoolDown = false;
		UIController.Instance.EnableSuperMode (false);
		UIController.Instance.SetSuperModeCD (0.0f);
		UIController.Instance.EnableSuperModeFree (false);

		_superModeFX.SetActive (true);

		SetRocketFire ();
	}

	public bool Dead()
	{
		return _dead;
	}

	private void UpdateSuperMode()
	{
		if (_superMode) 
		{
			_superModeTimer -= Time.deltaTime;
			if (_superModeTimer <= 0.0f) 
			{
				_superMode = false;
				_superModeCoolDown = true;
				UIController.Instance.EnableSuperMode (true);
				SetRocketFire ();
				_superModeFX.SetActive (false);
			}
		}
		if (_superModeCoolDown) 
		{
			_superModeCDTimer -= Time.deltaTime;
			if (_superModeCDTimer <= 0.0f) 
			{
				UIController.Instance.SetSuperModeCD (0.0f);
				UIController.Instance.EnableSuperModeFree (true);
				_superModeCoolDown = false;
			} 
			else
			{
				UIController.Instance.SetSuperModeCD (_superModeCDTimer);
			}
		}
	}

	private void ShowGearBuff(bool enable, EGearType type)
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			if (_gearSlots [i].Occupy) 
			{
				_gearSlots [i].ShowBuff (enable, type);
			}
		}
	}

	private void ShowGearDebuff(bool enable, EGearType type)
	{
		for (int i = 0; i < _gearSlots.Count; ++i) 
		{
			if (_gearSlots [i].Occupy) 
			{
				_gearSlots [i].ShowDebuff (enable, type);
			}
		}
	}

	private void InstallBuff(Buff buff)
	{
		switch (buff._type) 
		{
		case EBuff.Diamond:
			_diamondFX.Play ();
			// Random.Range with ints excludes the upper bound, so 1 to 4 diamonds.
			Game.Instance.GameData.AddDiamond (Random.Range (1, 5));
			break;
		case EBuff.Driller:
			UIController.Instance.SetBuff (buff._type, 1, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Driller);
				_drillerDamageFactor = 0.5f;
			}
			else 
			{
				ShowGearBuff (true, EGearType.Driller);
				_drillerDamageFactor = 1.5f;
			}
			break;
		case EBuff.Gold:
			UIController.Instance.SetBuff (buff._type, 1, buff._inverse);
			if (buff._inverse) 
			{
				_debuffFX.Play ();
				Game.Instance.GameData.SetExtraGoldFactor (-0.5f);
			} 
			else 
			{
				_goldBuffFX.Play ();
				Game.Instance.GameData.SetExtraGoldFactor (0.5f);
			}
			break;
		case EBuff.Layser:
			UIController.Instance.SetBuff (buff._type, 1, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Layser);
				_layserDamageFactor = 0.5f;
			} 
			else 
			{				
				ShowGearBuff (true, EGearType.Layser);
				_layserDamageFactor = 1.5f;
			}
			break;
		case EBuff.Rocket:
			UIController.Instance.SetBuff (buff._type, 1, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.Rocket);
				// Scaling from the unbuffed sum keeps a replaced buff from stacking.
				_power = CollectAttribute (EGearType.Rocket) * 0.5f;
			} 
			else 
			{				
				ShowGearBuff (true, EGearType.Rocket);
				_power = CollectAttribute (EGearType.Rocket) * 1.5f;
			}
			break;
		case EBuff.Watercool:
			UIController.Instance.SetBuff (buff._type, 1, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (true, EGearType.WaterCool);
				// Cooling feeds UpdateHeat directly, so this changes the heat rate at once.
				_waterCool = CollectAttribute (EGearType.WaterCool) * 0.5f;
			} 
			else 
			{
				ShowGearBuff (true, EGearType.WaterCool);
				_waterCool = CollectAttribute (EGearType.WaterCool) * 1.5f;
			}
			break;
		case EBuff.SuperMode:
			// Acts only during cooldown. The inverse adds 30 s; otherwise the timer goes to 0, so
			// the next UpdateSuperMode ends the cooldown.
			if (_superModeCoolDown) 
			{
				if (buff._inverse) 
				{
					_superModeDebuffFX.Play ();
					_superModeCDTimer += 30.0f;
				} 
				else 
				{
					_superModeBuffFX.Play ();
					_superModeCDTimer = 0.0f;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Restores what InstallBuff changed. Diamond and super-mode effects are instant and have
	/// nothing to undo; only the super-mode icon that Buff.OnUpdate showed is hidden.
	/// </summary>
	private void Uninstall(Buff buff)
	{
		switch (buff._type) 
		{
		case EBuff.SuperMode:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			return;
		case EBuff.Diamond:
			return;
		case EBuff.Driller:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (false, EGearType.Driller);
			}
			else 
			{
				ShowGearBuff (false, EGearType.Driller);
			}
			// Factors return to 1, and power and cooling are recollected unscaled from the current
			// gears.
			_drillerDamageFactor = 1.0f;
			break;
		case EBuff.Gold:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			if (buff._inverse) 
			{
				_debuffFX.Stop ();
			} 
			else 
			{
				_goldBuffFX.Stop ();
			}
			Game.Instance.GameData.SetExtraGoldFactor (0.0f);
			break;
		case EBuff.Layser:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (false, EGearType.Layser);
			} 
			else 
			{				
				ShowGearBuff (false, EGearType.Layser);
			}
			_layserDamageFactor = 1.0f;
			break;
		case EBuff.Rocket:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (false, EGearType.Rocket);
			} 
			else 
			{				
				ShowGearBuff (false, EGearType.Rocket);
			}
			_power = CollectAttribute (EGearType.Rocket);
			break;
		case EBuff.Watercool:
			UIController.Instance.SetBuff (buff._type, 0, buff._inverse);
			if (buff._inverse) 
			{
				ShowGearDebuff (false, EGearType.WaterCool);
			} 
			else 
			{
				ShowGearBuff (false, EGearType.WaterCool);
			}
			_waterCool = CollectAttribute (EGearType.WaterCool);
			break;
		}
	}
}
}
