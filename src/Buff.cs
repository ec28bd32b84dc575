/*
 * Builds a timed buff picked at random from the equipped gears plus three kinds that are always on
 * offer, then counts its duration down each frame while reporting the remaining fraction to the
 * UI.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Digger
{
	class Buff
	{
		static float _Duration = 5;

		public EBuff _type;
		public bool _inverse;
		float _timer;

		/// <summary>
		/// Each occupied slot with a Driller, Layser, Rocket or WaterCool gear adds one entry, so
		/// two gears of one type double that buff's odds; Diamond, SuperMode and Gold are always
		/// added, so the list is never empty.
		/// </summary>
		public static Buff GenerateRandomBuff(List<GearSlot> gears)
		{
			List<EBuff> lst = new List<EBuff>();
			for(int i = 0 ; i < gears.Count ; i ++)
			{
				GearSlot slot = gears[i];
				if(!slot.Occupy)
					continue;
				if(slot.Gear._type == EGearType.Driller)
				{
					lst.Add(EBuff.Driller);
				}
				if(slot.Gear._type == EGearType.Layser)
				{
					lst.Add(EBuff.Layser);
				}
				if(slot.Gear._type == EGearType.Rocket)
				{
					lst.Add(EBuff.Rocket);
				}
				if(slot.Gear._type == EGearType.WaterCool)
				{
					lst.Add(EBuff.Watercool);
				}
			
			}
			lst.Add(EBuff.Diamond);
			lst.Add(EBuff.SuperMode);
			lst.Add(EBuff.Gold);

			Buff buff = new Buff();
			buff._type = lst[Random.Range(0, lst.Count)];
			// The integer Random.Range excludes its upper bound, so 0 to 3 out of 0 to 9 gives a
			// 40% chance of an inverse buff.
			buff._inverse = Random.Range(0, 10) <= 3;
			buff.Init();
			return buff;
		}

		public void Init()
		{
			_timer = 0;
		}

		/// <summary>
		/// Returns true once the buff is over: Diamond and NONE end at once, others after _Duration
		/// seconds; e.g. 2 s into 5 the UI gets 1 - 2/5 = 0.6.
		/// </summary>
		public bool OnUpdate()
		{
			if(_type == EBuff.Diamond || _type == EBuff.NONE)
				return true;
			_timer += Time.deltaTime;
			if(_timer >= _Duration)
			{
				return true;
			}
			MonoSingleton<UIController>.Instance.SetBuff(_type, 1 - _timer / _Duration, _inverse);
			return false;
		}
	}
}
