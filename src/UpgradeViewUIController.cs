/*
 * Builds and drives an in-game upgrade list for four gear categories, showing gold, gem and
 * highest-score totals and letting the player buy or equip each level. On start it creates one
 * list item per configured level from a prefab, then wires each category toggle so that switching
 * it on redraws every item for that gear from the shared game data and price tables. Buying
 * charges the level's price, raises the stored max level, equips it, saves and redraws; equipping
 * an owned level skips the charge. PrepareData may run before or after the list is built, because
 * a flag defers the first drill view until the items exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Digger
{
	/// <summary>
	/// Depends on the Game and UIController singletons for game data, prices, saving and the shop,
	/// so both must exist before Start runs.
	/// </summary>
	public class UpgradeViewUIController : MonoBehaviour
	{
		#region Public
		#endregion
	
		#region Private

		[SerializeField]
		private SpriteDatabase _spriteDataBase = null;

		[SerializeField]
		private RectTransform _listContainer = null;
		
		[SerializeField]
		private GameObject _listItemPrefab = null;

		[SerializeField]
		private ScrollRectSnap _scrollView = null;
		
		[SerializeField]
		private Text _goldTxt = null;

		[SerializeField]
		private Text _gemTxt = null;

		[SerializeField]
		private Image _currentComponentIcon = null;
		
		[SerializeField]
		private Toggle _layserCategoryBtn = null;

		[SerializeField]
		private Toggle _drillCategoryBtn = null;

		[SerializeField]
		private Toggle _waterCoolCategoryBtn = null;
		
		[SerializeField]
		private Toggle _engineCategoryBtn = null;

		[SerializeField]
		private Button _buyResourceBtn = null;

		[SerializeField]
		private Text _highestScoreTxt = null;

		/// <summary>
		/// One entry per level, in level order; the Show methods address an entry by its level
		/// index.
		/// </summary>
		private List<UpgradableItem> _items;

		
		/// <summary>
		/// Records that PrepareData ran, so InitUpgradableItems can open the first view even when
		/// PrepareData was called before Start built the list.
		/// </summary>
		private bool _isDataReady;
		
		private void Awake()
		{
			// Paired with DestoryInstance in OnDestroy, so the sprite database lives exactly as
			// long as this view.
			_spriteDataBase.CreateInstance();

			_items = new List<UpgradableItem>();

			_isDataReady = false;
		}

		private void Start()
		{
			_buyResourceBtn.onClick.AddListener(CB_OnBuyResourceReq);
			

			InitUpgradableItems();
		}

		private void OnDestroy()
		{
			_buyResourceBtn.onClick.RemoveListener(CB_OnBuyResourceReq);
			_items.Clear();

			_spriteDataBase.DestoryInstance();
		}

		/// <summary>
		/// With no items yet, only the flag is set and InitUpgradableItems shows the drill view
		/// later; otherwise turning the drill toggle on fires its listener, which calls
		/// ShowCategory for the drill gear.
		/// </summary>
		public void PrepareData()
		{
			_isDataReady = true;

			if (_items.Count <= 0)
				return;
			
			UpdateResourceSummary (Game.Instance.GameData);
			_drillCategoryBtn.isOn = true;
		}

		public void RefreshResourceInfo()
		{
			UpdateResourceSummary(Game.Instance.GameData);
		}

		private void CB_OnBuyResourceReq()
		{
			UIController.Instance.OpenCurrencyShop();
		}

		/// <summary>
		/// Returns whether the charge went through; the balance labels are refreshed either way, so
		/// they always match the stored totals after an attempt.
		/// </summary>
		private	bool ConsumeResource(EResourceType res, int amount)
		{
			switch (res)
			{
				case EResourceType.Gold:
					var goldPaid = Game.Instance.GameData.ConsumeGold(amount);
					UpdateResourceSummary(Game.Instance.GameData);
					return goldPaid;

				case EResourceType.Gem:
					var gemPaid = Game.Instance.GameData.ConsumeDiamond(amount);
					UpdateResourceSummary(Game.Instance.GameData);
					return gemPaid;

				default:
					// Only gold and gems are payable; any other resource type in a price entry
					// throws here.
					throw new ArgumentOutOfRangeException (nameof (res), res, null);
			}
		}



		/// <summary>
		/// Looks up the price for the target level in that gear's table; for example, buying drill
		/// level 3 charges drills[3].amount of drills[3].resourceType.
		/// </summary>
		private bool ConsumeUpgradeCost(EGearType type, int level)
		{
			var priceInfo = Game.Instance.UpgradePriceInfo;

			switch(type)
			{
				case EGearType.Driller:
					return ConsumeResource(priceInfo.drills[level].resourceType, priceInfo.drills[level].amount);

				case EGearType.WaterCool:
					return ConsumeResource(priceInfo.waterCools[level].resourceType, priceInfo.waterCools[level].amount);

				case EGearType.Rocket:
					return ConsumeResource(priceInfo.rockets[level].resourceType, priceInfo.rockets[level].amount);

				case EGearType.Layser:
					return ConsumeResource(priceInfo.laysers[level].resourceType, priceInfo.laysers[level].amount);
				
				default:
					throw new ArgumentOutOfRangeException (nameof (type), type, null);
			}
		}

		/// <summary>
		/// The item count comes from the sprite database's configured max level, not from the price
		/// tables, so every price table must have no more entries than there are items.
		/// </summary>
		private void InitUpgradableItems()
		{
			var maxLevel = _spriteDataBase.GetConfiguratedMaxLevel ();

			for (var i = 0; i < maxLevel; i++)
			{
				var newEntity = Instantiate(_listItemPrefab);
				
				// Passing false keeps the item's local layout instead of its world position, so
				// the container's layout controls where it goes.
				newEntity.GetComponent<RectTransform>().SetParent(_listContainer, false);

				_items.Add(newEntity.GetComponent<UpgradableItem>());
			}
			
			// Need to validate layout immediately.
			// Otherwise, we cannot get scroll area's position properly.
			_scrollView.ValidateChildren();
			
			// Register category event
			_drillCategoryBtn.onValueChanged.AddListener(isOn =>
			{
				if (isOn)
					ShowCategory(EGearType.Driller);
			});

			_waterCoolCategoryBtn.onValueChanged.AddListener(isOn =>
			{
				if (isOn)
					ShowCategory(EGearType.WaterCool);
			});

			_engineCategoryBtn.onValueChanged.AddListener(isOn =>
			{
				if (isOn)
					ShowCategory(EGearType.Rocket);
			});

			_layserCategoryBtn.onValueChanged.AddListener(isOn =>
			{
				if (isOn)
					ShowCategory(EGearType.Layser);
			});

			// Covers the case where PrepareData already ran while the list was still empty.
			if (_isDataReady)
			{
				UpdateResourceSummary(Game.Instance.GameData);
				_drillCategoryBtn.isOn = true;
			}
		}
		
		/// <summary>
		/// Only changes the equipped level and raises the upgrade event; saving and redrawing are
		/// left to UseComponent and BuyComponent.
		/// </summary>
		private void UseComponentImpl(EGearType type, int level)
		{
			switch(type)
			{
				case EGearType.Driller:
					Game.Instance.GameData._drillerLevel = level;
					UIController.Instance._onUpgraded.Invoke ();
					break;

				case EGearType.WaterCool:
					Game.Instance.GameData._watercoolLevel = level;
					UIController.Instance._onUpgraded.Invoke ();
					break;

				case EGearType.Rocket:
					Game.Instance.GameData._rocketLevel = level;
					UIController.Instance._onUpgraded.Invoke ();
					break;

				case EGearType.Layser:
					Game.Instance.GameData._layserlevel = level;
					UIController.Instance._onUpgraded.Invoke ();
					break;
					
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		private void UseComponent(EGearType type, int level)
		{
			UseComponentImpl(type, level);

			Game.Instance.Save();
			ShowCategory(type);
		}

		/// <summary>
		/// The order matters: the max level is raised before equipping so the redraw shows the new
		/// level as owned and equipped; if the charge fails nothing is changed and the currency
		/// shop opens instead.
		/// </summary>
		private void BuyComponent(EGearType type, int level)
		{
			if (ConsumeUpgradeCost (type, level))
			{
				switch (type)
				{
					case EGearType.Driller:
						Game.Instance.GameData._drillerMaxLevel = level;
						break;

					case EGearType.WaterCool:
						Game.Instance.GameData._watercoolMaxLevel = level;
						break;

					case EGearType.Rocket:
						Game.Instance.GameData._rocketMaxLevel = level;
						break;

					case EGearType.Layser:
						Game.Instance.GameData._layserMaxlevel = level;
						break;
						
					default:
						throw new ArgumentOutOfRangeException(nameof(type), type, null);
				}
				
				UseComponentImpl(type, level);
			
				Game.Instance.Save();
				ShowCategory(type);
			}
			else
				UIController.Instance.OpenCurrencyShop();
		}

		/// <summary>
		/// Redraws the header icon and all items for one gear, then scrolls the list so the
		/// equipped level is in view.
		/// </summary>
		private void ShowCategory(EGearType gearType)
		{
			var gData = Game.Instance.GameData;
			var currentLevel = 0;
			
			switch(gearType)
			{
				case EGearType.Driller:
					_currentComponentIcon.sprite = _spriteDataBase.GetUpgrableComponentSprite(gearType, gData._drillerLevel);
					ShowDrillers (gData._drillerLevel,
								   gData._drillerMaxLevel,
								   Game.Instance.UpgradePriceInfo.drills);
					currentLevel = gData._drillerLevel;
					break;

				case EGearType.WaterCool:
					_currentComponentIcon.sprite = _spriteDataBase.GetUpgrableComponentSprite(gearType, gData._watercoolLevel);
					ShowWaterCools(gData._watercoolLevel, 
									gData._watercoolMaxLevel,
									Game.Instance.UpgradePriceInfo.waterCools);
					currentLevel = gData._watercoolLevel;
					break;

				case EGearType.Rocket:
					_currentComponentIcon.sprite = _spriteDataBase.GetUpgrableComponentSprite(gearType, gData._rocketLevel);
					ShowRockets(gData._rocketLevel,
								 gData._rocketMaxLevel,
								 Game.Instance.UpgradePriceInfo.rockets);
					currentLevel = gData._rocketLevel;
					break;

				case EGearType.Layser:
					_currentComponentIcon.sprite = _spriteDataBase.GetUpgrableComponentSprite(gearType, gData._layserlevel);
					ShowLaysers(gData._layserlevel,
						 		  gData._layserMaxlevel,
						 		  Game.Instance.UpgradePriceInfo.laysers);
					currentLevel = gData._layserlevel;
					break;		

				default:
					throw new ArgumentOutOfRangeException(nameof(gearType), gearType, null);
			}
			
			_scrollView.ScrollToWithAnimation(currentLevel);
		}

		/// <summary>
		/// Each item is in one of three states: owned (index up to maxUnlockedLevel), buyable
		/// (exactly one past it) or locked (two or more past it). With maxUnlockedLevel 2, levels 0
		/// to 2 are owned, 3 is buyable and 4 onward are locked; clicking an owned level that is
		/// not equipped equips it, clicking the buyable one buys it, and locked or equipped items
		/// get no click handler.
		/// </summary>
		private void ShowLaysers(int currentLevel, 
							 	  int maxUnlockedLevel,
							 	  PriceInfo[] prices)
		{
			 for(var i = 0; i < prices.Length; i++)
			 {
				var isUnlocked = i <= maxUnlockedLevel;
				var isInSet = i == currentLevel;
				var isLocked = i - 1 > maxUnlockedLevel;
				
				//After co work with desginer, laser has no attack speed
				_items[i].SetData(EGearType.Layser,i, 
								  isLocked, isUnlocked, isInSet,
					 			  prices[i].amount, prices[i].resourceType,
					 			  Game.Instance.GetLayserAttribute(i),
								  Game.Instance.GetHeatPerSecLayser(i),
								  0f);
				 
				// Clearing first stops handlers from piling up, since the same items are reused
				// every time a category is redrawn.
				_items[i].OnButtonClicked.RemoveAllListeners();
			
				if(isUnlocked && !isInSet)
					_items[i].OnButtonClicked.AddListener(UseComponent);
				else if(!isLocked && !isUnlocked)
					_items[i].OnButtonClicked.AddListener(BuyComponent);
			}
		}

		private void ShowRockets(int currentLevel, 
							 	  int maxUnlockedLevel,
							 	  PriceInfo[] prices)
		{
			 for(var i = 0; i < prices.Length; i++)
			 {
				var isUnlocked = i <= maxUnlockedLevel;
				var isInSet = i == currentLevel;
				var isLocked = i - 1 > maxUnlockedLevel;
				
				// Rockets pass their attribute in the last value slot with 0 for the first, unlike
				// drillers and lasers, which use the first slot and pass 0 last.
				_items[i].SetData(EGearType.Rocket,i, 
								  isLocked, isUnlocked, isInSet,
					 			  prices[i].amount, prices[i].resourceType,
					 			  0f,
								  Game.Instance.GetHeatPerSecRocket(i),
								  Game.Instance.GetRokectAttribute(i));
				 
				_items[i].OnButtonClicked.RemoveAllListeners();
			
				if(isUnlocked && !isInSet)
					_items[i].OnButtonClicked.AddListener(UseComponent);
				else if(!isLocked && !isUnlocked)
					_items[i].OnButtonClicked.AddListener(BuyComponent);
			}
		}

		private void ShowWaterCools(int currentLevel, 
									 int maxUnlockedLevel,
									 PriceInfo[] prices)
		{
			 for(var i = 0; i < prices.Length; i++)
			 {
				var isUnlocked = i <= maxUnlockedLevel;
				var isInSet = i == currentLevel;
				var isLocked = i - 1 > maxUnlockedLevel;
				
				// Water coolers fill only the middle value slot and pass 0 in the other two.
				_items[i].SetData(EGearType.WaterCool, i, 
								  isLocked, isUnlocked, isInSet,
					 			  prices[i].amount, prices[i].resourceType,
					 			  0f,
					 			  Game.Instance.GetWatercoolAttribute(i),
								  0f);
				 
				_items[i].OnButtonClicked.RemoveAllListeners();
			
				if(isUnlocked && !isInSet)
					_items[i].OnButtonClicked.AddListener(UseComponent);
				else if(!isLocked && !isUnlocked)
					_items[i].OnButtonClicked.AddListener(BuyComponent);
			}
		}

		private void ShowDrillers(int currentLevel, 
							 	  int maxUnlockedLevel,
							 	  PriceInfo[] prices)
		{

			 // Same state rules as ShowLaysers; drillers pass their attribute first and heat per
			 // second second.
			 for(var i = 0; i < prices.Length; i++)
			 {
				var isUnlocked = i <= maxUnlockedLevel;
				var isInSet = i == currentLevel;
				var isLocked = i - 1 > maxUnlockedLevel;
				
				_items[i].SetData(EGearType.Driller, i, 
								  isLocked, isUnlocked, isInSet,
					 			  prices[i].amount, prices[i].resourceType,
					 			  Game.Instance.GetDrillerAttribute(i),
								  Game.Instance.GetHeatPerSecDriller(i),
								  0f);
				 
				_items[i].OnButtonClicked.RemoveAllListeners();
			
				if(isUnlocked && !isInSet)
					_items[i].OnButtonClicked.AddListener(UseComponent);
				else if(!isLocked && !isUnlocked)
					_items[i].OnButtonClicked.AddListener(BuyComponent);
			}
		}

		/// <summary>
		/// N0 adds group separators and drops decimals, so 12345 shows as 12,345 (the separator
		/// follows the current culture); the score is inserted into the localized highest-score
		/// format string.
		/// </summary>
		private void UpdateResourceSummary(GameData gData)
		{
			_goldTxt.text = $"{gData._gold:N0}";
			_gemTxt.text = $"{gData._diamond:N0}";

			var score = Game.Instance.GameData.GetHighestScore ();
			_highestScoreTxt.text = string.Format (Localization.GetText("HIGHEST_SCORE_FIELD"), score);
		}

		#endregion
	}
}
