/*
 * Runs the shop panel that sells gold and diamond packs through the Android billing delegator.
 * Start links each item button to OnBuyItem with its array index and then hides the panel, so Open
 * must be called to show it. The array index doubles as the first-buy slot in GameData: while that
 * slot is available the pack grants twice its amount and shows a discount image. Open and each
 * successful purchase refresh the shown amount and price, and Close hides the panel and then
 * notifies the listeners added through AddCloseListener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Digger;

namespace Digger
{
    public class CurrencyShop : MonoBehaviour
    {
        [SerializeField] private Button m_closeButton;
        /// <summary>
        /// The length set in the Inspector is what Start and Open loop over, and each position is
        /// also the GameData first-buy index for that item.
        /// </summary>
        [SerializeField] private CurrencyShopItem[] m_itemArray = new CurrencyShopItem[(int)ShopItemType.Count];

        /// <summary>
        /// Product names for the billing call, chosen per pack type by GetBillingName.
        /// </summary>
        [SerializeField] private string gold1_name;
        [SerializeField] private string gold2_name;
        [SerializeField] private string gold3_name;
        [SerializeField] private string diamond1_name;
        [SerializeField] private string diamond2_name;
        [SerializeField] private string diamond3_name;

        /// <summary>
        /// Put in front of every price, so price 2 shows as this text followed by 2.
        /// </summary>
        [SerializeField] private string priceUnity;

        /// <summary>
        /// Invoked on every Close, after the panel is hidden.
        /// </summary>
        private UnityEvent _onClose = new UnityEvent();

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < m_itemArray.Length; i++)
            {
                // A fresh local per pass lets each lambda capture its own index; capturing i would
                // make every button call OnBuyItem with the array length.
                int index = i;
                m_itemArray[i].m_button.onClick.AddListener(() => { OnBuyItem(index); });
                // Shows the base amount; Open later writes the doubled amount while the first-buy
                // bonus still applies.
                m_itemArray[i].m_amountText.text = string.Format("{0}", m_itemArray[i].m_amount);
            }

            m_closeButton.onClick.AddListener(Close);
            
            // Hides the panel right after wiring, so it starts closed even if it was active in the
            // scene.
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);

            for (int i = 0; i < m_itemArray.Length; i++)
            {
                UpdatePriceData(i);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
            _onClose.Invoke();
        }

        public void AddCloseListener(UnityAction listener)
        {
            _onClose.AddListener(listener);
        }

        public void RemoveCloseListener(UnityAction listener)
        {
            _onClose.RemoveListener(listener);
        }

        /// <summary>
        /// The buy sound plays at the tap, before billing answers. Gold and diamond packs share one
        /// flow: with the first-buy slot still available the grant is m_amount * 2, otherwise
        /// m_amount, e.g. a pack of 5 gives 10 on the first success and 5 after that. Nothing is
        /// granted unless the callback reports SUCCESS, and any other item type only plays the
        /// sound.
        /// </summary>
        private void OnBuyItem(int index)
        {
            MonoSingleton<Audio>.Instance.PlayCurrencyShopBuy();
            if (m_itemArray[index].m_type == ShopItemType.Gold_1 || m_itemArray[index].m_type == ShopItemType.Gold_2 ||
                m_itemArray[index].m_type == ShopItemType.Gold_3)
            {
                if (MonoSingleton<Game>.Instance.GameData.IsShopItemFirstBuyAvailable(index))
                {
                    BillingAndroidDelegator.GetInstance().Billing(GetBillingCode(m_itemArray[index].m_type),
                        delegate(EBillingResult result)
                        {
                            if (result == EBillingResult.SUCCESS)
                            {
                                // Currency is added and the slot marked before Save, so the saved
                                // file holds both the grant and the spent bonus before the UI and
                                // this item's price line refresh.
                                MonoSingleton<Game>.Instance.GameData.RechargeGold(m_itemArray[index].m_amount * 2);
                                MonoSingleton<Game>.Instance.GameData.MarkShopItemFirstBuyIndex(index);
                                MonoSingleton<Game>.Instance.Save();
                                MonoSingleton<UIController>.Instance.RefreshResourceInfo();
                                UpdatePriceData(index);
                            }
                        }, GetBillingName(m_itemArray[index].m_type));
                }
                else
                {
                    BillingAndroidDelegator.GetInstance().Billing(GetBillingCode(m_itemArray[index].m_type),
                        delegate(EBillingResult result)
                        {
                            if (result == EBillingResult.SUCCESS)
                            {
                                MonoSingleton<Game>.Instance.GameData.RechargeGold(m_itemArray[index].m_amount);
                                MonoSingleton<Game>.Instance.GameData.MarkShopItemFirstBuyIndex(index);
                                MonoSingleton<Game>.Instance.Save();
                                MonoSingleton<UIController>.Instance.RefreshResourceInfo();
                                UpdatePriceData(index);
                            }
                        }, GetBillingName(m_itemArray[index].m_type));
                }
            }
            else if (m_itemArray[index].m_type == ShopItemType.Diamond_1 || m_itemArray[index].m_type == ShopItemType.Diamond_2 ||
                     m_itemArray[index].m_type == ShopItemType.Diamond_3)
            {
                if (MonoSingleton<Game>.Instance.GameData.IsShopItemFirstBuyAvailable(index))
                {
                    BillingAndroidDelegator.GetInstance().Billing(GetBillingCode(m_itemArray[index].m_type),
                        delegate(EBillingResult result)
                        {
                            if (result == EBillingResult.SUCCESS)
                            {
                                MonoSingleton<Game>.Instance.GameData.RechargeDiamond(m_itemArray[index].m_amount * 2);
                                MonoSingleton<Game>.Instance.GameData.MarkShopItemFirstBuyIndex(index);
                                MonoSingleton<Game>.Instance.Save();
                                MonoSingleton<UIController>.Instance.RefreshResourceInfo();
                                UpdatePriceData(index);
                            }
                        }, GetBillingName(m_itemArray[index].m_type));
                }
                else
                {
                    BillingAndroidDelegator.GetInstance().Billing(GetBillingCode(m_itemArray[index].m_type),
                        delegate(EBillingResult result)
                        {
                            if (result == EBillingResult.SUCCESS)
                            {
                                MonoSingleton<Game>.Instance.GameData.RechargeDiamond(m_itemArray[index].m_amount);
                                MonoSingleton<Game>.Instance.GameData.MarkShopItemFirstBuyIndex(index);
                                MonoSingleton<Game>.Instance.Save();
                                MonoSingleton<UIController>.Instance.RefreshResourceInfo();
                                UpdatePriceData(index);
                            }
                        }, GetBillingName(m_itemArray[index].m_type));
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Gives the Inspector-set product name per pack; an unknown type gets an empty string
        /// instead of an exception.
        /// </summary>
        string GetBillingName(ShopItemType type)
        {
            switch (type)
            {
                case ShopItemType.Gold_1:
                    return gold1_name;
                case ShopItemType.Gold_2:
                    return gold2_name;
                case ShopItemType.Gold_3:
                    return gold3_name;
                case ShopItemType.Diamond_1:
                    return diamond1_name;
                case ShopItemType.Diamond_2:
                    return diamond2_name;
                case ShopItemType.Diamond_3:
                    return diamond3_name;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps each pack type to its fixed billing code; unlike GetBillingName, any other type
        /// throws ArgumentOutOfRangeException, which is why OnBuyItem calls it only from its gold
        /// and diamond branches.
        /// </summary>
        private string GetBillingCode(ShopItemType type)
        {
            switch (type)
            {
                case ShopItemType.Gold_1:
                    return "001";
                case ShopItemType.Gold_2:
                    return "004";
                case ShopItemType.Gold_3:
                    return "006";
                case ShopItemType.Diamond_1:
                    return "002";
                case ShopItemType.Diamond_2:
                    return "005";
                case ShopItemType.Diamond_3:
                    return "007";
                default:
                    throw new System.ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// While the first-buy bonus is available for this index the doubled amount and the
        /// discount image are shown, otherwise the plain amount without the image; e.g. amount 5
        /// shows 10, then 5 after the first purchase. The price line is rebuilt in both cases.
        /// </summary>
        private void UpdatePriceData(int index)
        {
            if (MonoSingleton<Game>.Instance.GameData.IsShopItemFirstBuyAvailable(index))
            {
                m_itemArray[index].m_amountText.text =
                    string.Format("{0}", Mathf.CeilToInt(m_itemArray[index].m_amount * 2));
                m_itemArray[index].m_discountImage.gameObject.SetActive(true);
            }
            else
            {
                m_itemArray[index].m_amountText.text =
                    string.Format("{0}", Mathf.CeilToInt(m_itemArray[index].m_amount));
                m_itemArray[index].m_discountImage.gameObject.SetActive(false);
            }
            m_itemArray[index].m_priceText.text = string.Format("{0}{1}", priceUnity, m_itemArray[index].m_price);
        }
    }
}
