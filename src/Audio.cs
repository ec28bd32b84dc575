/*
 * Plays and stops background music and sound effects through AudioSources assigned in the
 * Inspector, and other code reaches it as a MonoSingleton instance.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Digger
{
	public class Audio : MonoSingleton<Audio>
	{
		[SerializeField]
		AudioSource _bgm_ingame;
		
		[SerializeField]
		AudioSource _bgm_mainmenu;
		
		[SerializeField]
		List<AudioSource> _bgm_explode;
		
		[SerializeField]
		AudioSource _bgm_getGold;

		[SerializeField]
		AudioSource _bgm_levelup;
		[SerializeField]
		AudioSource _bgm_currencyShop_buy;
		
		public void PlayBGMInGame()
		{
			_bgm_ingame.Play();
		}
		
		public void StopBGMInGame()
		{
			_bgm_ingame.Stop();
		}

		public void PlayBGMMainMenu()
		{
			_bgm_mainmenu.Play();
		}
		
		public void StopBGMMainMenu()
		{
			_bgm_mainmenu.Stop();
		}
		
		/// <summary>
		/// Treats the explosion sources as a pool: the first one not already playing is started and
		/// the loop returns, so if every source is busy no sound plays and the list size caps
		/// overlapping explosions.
		/// </summary>
		public void PlayBGMExplode()
		{
			for(int i = 0 ; i < _bgm_explode.Count ; i ++)
			{
				AudioSource targetSource = _bgm_explode[i];
				if(!targetSource.isPlaying){
					targetSource.Play();
					return;
				}
			}
		}
		
		public void PlayBGMGetGold()
		{
			_bgm_getGold.Play();
		}

		public void PlayBGMLevelUp()
		{
			_bgm_levelup.Play();
		}

		public void PlayCurrencyShopBuy()
		{
			_bgm_currencyShop_buy.Play();
		}

	}
}
