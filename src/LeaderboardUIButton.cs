/*
 * Opens the leaderboard screen through the UI controller when the Button on this same object is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    public class LeaderboardUIButton : MonoBehaviour
    {
        private Button m_button;

        void Start()
        {
            m_button = GetComponent<Button>();
            m_button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            UIController.Instance.ShowLeaderboardUI(true);
        }
    }
}
