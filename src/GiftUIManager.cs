/*
 * Runs a gift-offer button. The saved gift index selects the button icon, and a click opens a
 * panel showing the matching image. Buying passes a billing request to the Android billing
 * delegator. Only on success does the callback grant the current type's rewards, move to the next
 * type, save the game, refresh the resource display and close the panel. For the time-limited
 * type, Update rewrites a countdown about once a second from a start time set each time that gift
 * is shown. The Image and Button that Start fetches must sit on this same object, because
 * ChangeGift writes to that Image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    public class GiftUIManager : MonoBehaviour
    {
        /// <summary>
        /// Button icons indexed by the integer value of GiftType, so every type value that can be
        /// shown needs an entry.
        /// </summary>
        [SerializeField]
        private Sprite[] m_giftIconMap;

        [SerializeField]
        private Text m_text;

        [SerializeField]
        private Text m_countdownText;

        [SerializeField]
        private GameObject m_giftPanel;

        /// <summary>
        /// Panel images, indexed by GiftType the same way as the icon map.
        /// </summary>
        [SerializeField]
        private Sprite[] m_giftImageMap;

        [SerializeField]
        private Image m_giftImage;

        [SerializeField]
        private Button m_buyButton;

        [SerializeField]
        private Button m_closeButton;


        /// <summary>
        /// Sent to the billing call as the item name.
        /// </summary>
        [SerializeField]
        private string gift_name;

        private Image m_icon;
        private Button m_enterButton;
        private GiftType m_giftType;
        /// <summary>
        /// Local time at which the time-limited gift was shown. The countdown is measured from it
        /// and is not saved, so it restarts whenever ChangeGift runs for that type.
        /// </summary>
        private DateTime m_startTime;
        /// <summary>
        /// Collects frame time so the countdown text is rebuilt about once per second rather than
        /// every frame.
        /// </summary>
        private float m_timer;

        [SerializeField]
        private float m_timeLimitDuration = 1800.0f;

        void Start()
        {
            // The panel starts hidden and opens only through a click on this object's own button.
            m_giftPanel.gameObject.SetActive(false);
            m_icon = GetComponent<Image>();
            m_enterButton = GetComponent<Button>();
            m_enterButton.onClick.AddListener(OnClick);
            m_buyButton.onClick.AddListener(OnBuy);
            m_closeButton.onClick.AddListener(OnClose);
        }

        void Update()
        {
            // Only the time-limited gift shows a countdown; other types leave the timer untouched.
            if (m_giftType == GiftType.TimeLimit)
            {
                m_timer += Time.deltaTime;
                if (m_timer > 1.0f)
                {
                    // Remaining time comes from the wall clock, not from m_timer, so frame drift
                    // does not build up. With 1800 seconds and 100 seconds elapsed this gives
                    // 1700, shown as 00:28:20.
                    float timeLimit = m_timeLimitDuration - (float)DateTime.Now.Subtract(m_startTime).TotalSeconds;
                    TimeSpan t = TimeSpan.FromSeconds(timeLimit);

                    m_countdownText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
                    m_timer = 0f;
                }
            }
        }

        public void InitializeData()
        {
            // The saved value is cast straight to GiftType. Invalid hides the whole button, and
            // Invalid is also what SwitchToNextGift stores once the last gift has been bought.
            m_giftType = (GiftType)Game.Instance.GameData.GiftAvailableIndex();
            if (m_giftType == GiftType.Invalid)
            {
                gameObject.SetActive(false);
                return;
            }
            ChangeGift(m_giftType);
        }

        private void ChangeGift(GiftType type)
        {
            int index = (int)type;
            m_icon.sprite = m_giftIconMap[index];

            if (type == GiftType.TimeLimit)
            {
                m_startTime = DateTime.Now;
                m_timer = 0.0f;
                m_countdownText.gameObject.SetActive(true);
            }
            else
            {
                m_countdownText.gameObject.SetActive(false);
            }
        }

        private void OnClose()
        {
            m_giftPanel.gameObject.SetActive(false);
        }

        private void OnClick()
        {
            m_giftPanel.gameObject.SetActive(true);

            int index = (int)m_giftType;
            m_giftImage.sprite = m_giftImageMap[index];
        }

        private void OnBuy()
        {
            // Nothing in the callback runs unless the result is SUCCESS, so a failed purchase
            // leaves the gift, the panel and the save as they were.
            BillingAndroidDelegator.GetInstance().Billing(GetFirstBuyBillingCode(), (EBillingResult result) =>
                {
                    if (result == EBillingResult.SUCCESS)
                    {
                        // Rewards depend on the type at callback time. A type with no case grants
                        // nothing but still moves the chain on.
                        switch (m_giftType)
                        {
                            case GiftType.FirstBuy:
                                Game.Instance.GameData.RechargeGold(10000);
                                Game.Instance.GameData.RechargeDiamond(100);
                                break;

                            case GiftType.GoldenCoin:
                                Game.Instance.GameData.RechargeGold(16000);
                                break;

                            case GiftType.Diamond:
                                Game.Instance.GameData.RechargeDiamond(160);
                                break;

                            case GiftType.Resource:
                                Game.Instance.GameData.RechargeDiamond(20);
                                break;

                            case GiftType.TimeLimit:
                                Game.Instance.GameData.RechargeGold(200);
                                Game.Instance.GameData.RechargeDiamond(10);
                                break;

                            default:
                                break;
                        }

                        // Advancing before Save puts the new gift index into the same save.
                        SwitchToNextGift();
                        Game.Instance.Save();
                        UIController.Instance.RefreshResourceInfo();
                        OnClose();
                    }

                }, GetFirstBuyBillingName());
        }

        private string GetFirstBuyBillingName()
        {
            return gift_name;
        }

        private string GetFirstBuyBillingCode()
        {
            return "003";
        }

        private void SwitchToNextGift()
        {
            // The button is hidden once the chain of gifts runs out.
            int nextIndex = (int)m_giftType + 1;
            // Gifts are offered in enum order, one step per purchase. From the last type before
            // Count, the next index reaches Count.
            if (nextIndex >= (int)GiftType.Count)
            {
                m_giftType = GiftType.Invalid;
                gameObject.SetActive(false);
            }
            else
            {
                m_giftType = (GiftType)nextIndex;
                ChangeGift(m_giftType);
            }
            // Saved on both paths, so the next InitializeData resumes at the following gift or
            // keeps the button hidden.
            Game.Instance.GameData.SetGiftAvailableIndex((int)m_giftType);
        }
    }
}
