/*
 * Serializable data for one shop entry: pack type, price, granted amount, and the UI widgets
 * CurrencyShop fills in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    [System.Serializable]
    public class CurrencyShopItem
    {
        public ShopItemType m_type;
        public int m_price = 2;
        public int m_amount = 5;
        public Text m_amountText;
        public Button m_button;
        public Text m_priceText;
        public Image m_discountImage;
    }
}
