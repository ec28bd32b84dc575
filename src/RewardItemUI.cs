/*
 * Shows one daily-reward slot: an icon with the reward amount, and a button whose label and
 * enabled state the caller sets. The button is found among the children in Awake, so SetButton and
 * SetButtonListener need Awake to have run first. A click hands this slot's serialized reward data
 * to the callback given to SetButtonListener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Digger
{
    public class RewardItemUI : MonoBehaviour {
        [SerializeField]
        RewardItemData m_rewards;
        [SerializeField]
        Image m_icon;
        [SerializeField]
        Text m_iconText;
        [SerializeField]
        Image m_buttonImage;
        [SerializeField]
        Text m_buttonText;

        Button m_button;

        UnityAction<RewardItemData> m_onReceiveReward;

        void Awake()
        {
            m_button = gameObject.GetComponentInChildren<Button>();
        }

        public void SetText(string text)
        {
            m_buttonText.text = text;
        }

        public void SetButton(bool enable)
        {
            // Both the Button and its image are toggled, so a disabled slot shows no button
            // graphic at all.
            m_button.enabled = enable;
            m_buttonImage.enabled = enable;
        }

        public ItemType GetRewardItemType()
        {
            return m_rewards.itemType;
        }

        public void SetIcon(Sprite image)
        {
            m_icon.sprite = image;
            m_iconText.text = string.Format("{0}", m_rewards.amount);
        }

        public void DoubleReward()
        {
            // Only the displayed amount doubles; the stored amount is unchanged, so whoever grants
            // the reward must apply the doubling itself.
            m_iconText.text = string.Format("{0}", m_rewards.amount*2);
        }

        public void SetButtonListener(UnityAction<RewardItemData> callback)
        {
            m_button.onClick.AddListener(OnBtnClick);
            m_onReceiveReward = callback;
        }

        void OnBtnClick()
        {
            m_onReceiveReward(m_rewards);
        }
    }
}
