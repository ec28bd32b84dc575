/*
 * Renders one gear entry in an upgrade list and reports clicks on it. SetData picks the level
 * sprite and fills one or two attribute readouts depending on the gear kind. It then puts the
 * action button into one of four states: locked, owned and in use, owned but not in use, or for
 * sale. The type and level stored by SetData travel with both click events, so listeners on
 * OnViewDetail and OnButtonClicked know which entry was pressed. Button listeners are added in
 * Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Digger
{
    [Serializable]
    public class UpgradeItemClickedEvent : UnityEvent<EGearType, int> { }

    public class UpgradableItem : MonoBehaviour
    {
        [SerializeField]
        Sprite _lockedSprite;
        [SerializeField]
        Sprite _unlockedSprite;
        [SerializeField]
        Sprite _ownedSprite;

        [SerializeField]
        Image _icon;
        [SerializeField]
        Image _attr0Icon;
        [SerializeField]
        Image _attr1Icon;
        [SerializeField]
        Image _resourceIcon;

        [SerializeField]
        Button _viewDetailBtn;
        [SerializeField]
        Button _buyOrUseBtn;

        [SerializeField]
        Text _attr0Txt;
        [SerializeField]
        Text _attr1Txt;
        [SerializeField]
        Text _priceTxt;

        [SerializeField]
        Text _useBtnLabel;

        [SerializeField]
        Text _usedTipTxt;

        public UpgradeItemClickedEvent OnViewDetail;
        public UpgradeItemClickedEvent OnButtonClicked;

        /// <summary>
        /// Set by SetData; a click before SetData runs reports the default values.
        /// </summary>
        EGearType _type;
        int _level;

        void Awake()
        {

        }

        void Start()
        {
            _buyOrUseBtn.onClick.AddListener(CB_OnBuyOrUseClick);
            _viewDetailBtn.onClick.AddListener(CB_OnViewDetailClick);
        }

        void OnDestroy()
        {
            _buyOrUseBtn.onClick.RemoveListener(CB_OnBuyOrUseClick);
            _viewDetailBtn.onClick.RemoveListener(CB_OnViewDetailClick);
        }

        public void SetData(EGearType type, int level, bool isLocked, bool isOwned, bool isUsing, int price,
            EResourceType resReq, float power, float heat, float speed)
        {
            // Needs SpriteDatabase's static instance to exist; a level beyond that gear's sprite
            // table throws before _type and _level change.
            _icon.sprite = SpriteDatabase.Instance().GetUpgrableComponentSprite(type, level);
            _type = type;
            _level = level;

            switch (type)
            {
                case EGearType.Driller:
                    // The second readout is re-enabled here because an earlier SetData call for a
                    // water cooler may have hidden it on this reused entry.
                    _attr1Icon.gameObject.SetActive(true);
                    _attr1Txt.gameObject.SetActive(true);
                    _attr0Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Power);
                    _attr1Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Heat);
                    // Values are rounded to whole numbers and formatted with group separators
                    // inside rich-text color tags; for example, 1234.6 shows as 1,235.
                    _attr0Txt.text = string.Format("<color=green>{0:N0}</color>", Mathf.RoundToInt(power));
                    _attr1Txt.text = string.Format("<color=red>{0:N0}</color>", Mathf.RoundToInt(heat));
                    break;
                case EGearType.WaterCool:
                    // Water coolers show only a heat readout, in green rather than the red that
                    // heat gets on the other gear kinds.
                    _attr1Icon.gameObject.SetActive(false);
                    _attr1Txt.gameObject.SetActive(false);
                    _attr0Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Heat);
                    _attr0Txt.text = string.Format("<color=green>{0:N0}</color>", Mathf.RoundToInt(heat));
                    break;
                case EGearType.Rocket:
                    _attr1Icon.gameObject.SetActive(true);
                    _attr1Txt.gameObject.SetActive(true);
                    _attr0Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Speed);
                    _attr1Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Heat);
                    _attr0Txt.text = string.Format("<color=green>{0:N0}</color>", Mathf.RoundToInt(speed));
                    _attr1Txt.text = string.Format("<color=red>{0:N0}</color>", Mathf.RoundToInt(heat));
                    break;
                case EGearType.Layser:
                    _attr1Icon.gameObject.SetActive(true);
                    _attr1Txt.gameObject.SetActive(true);
                    _attr0Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Power);
                    _attr1Icon.sprite = SpriteDatabase.Instance().GetAttributeIcon(EAttributeType.Heat);
                    _attr0Txt.text = string.Format("<color=green>{0:N0}</color>", Mathf.RoundToInt(power));
                    _attr1Txt.text = string.Format("<color=red>{0:N0}</color>", Mathf.RoundToInt(heat));
                    break;
                case EGearType.Empty:
                default:
                    // Empty gear has no attributes to show, so SetData throws for it.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // Locked takes precedence over owned: a locked entry shows a non-interactive button
            // with the locked sprite and hides the price, tip and label.
            if (isLocked)
            {
                _buyOrUseBtn.gameObject.SetActive(true);
                // The sprite is set on the button's target graphic, so that graphic must carry an
                // Image component.
                _buyOrUseBtn.targetGraphic.GetComponent<Image>().sprite = _lockedSprite;
                _buyOrUseBtn.interactable = false;
                _usedTipTxt.gameObject.SetActive(false);
                _useBtnLabel.gameObject.SetActive(false);
                _priceTxt.gameObject.SetActive(false);
                _resourceIcon.gameObject.SetActive(false);
            }
            else if (isOwned)
            {
                // An item in use shows the used tip and hides the button entirely; otherwise the
                // use label and owned sprite appear on an interactive button.
                _usedTipTxt.gameObject.SetActive(isUsing);
                _useBtnLabel.gameObject.SetActive(!isUsing);
                _resourceIcon.gameObject.SetActive(false);
                _priceTxt.gameObject.SetActive(false);
                if (isUsing)
                {
                    _buyOrUseBtn.gameObject.SetActive(false);
                }
                else
                {
                    _buyOrUseBtn.gameObject.SetActive(true);
                    _buyOrUseBtn.targetGraphic.GetComponent<Image>().sprite = _ownedSprite;
                    _buyOrUseBtn.interactable = true;
                }
            }
            else
            {
                _usedTipTxt.gameObject.SetActive(false);
                _useBtnLabel.gameObject.SetActive(false);
                _resourceIcon.gameObject.SetActive(true);
                _priceTxt.gameObject.SetActive(true);
                // For sale, the price is shown next to the small icon of the resource it costs.
                _resourceIcon.sprite = SpriteDatabase.Instance().GetResourceSmallIcon(resReq);
                _priceTxt.text = string.Format("{0:N0}", price);
                _buyOrUseBtn.gameObject.SetActive(true);
                _buyOrUseBtn.targetGraphic.GetComponent<Image>().sprite = _unlockedSprite;
                _buyOrUseBtn.interactable = true;
            }
        }

        void CB_OnBuyOrUseClick()
        {
            // The same event fires for buying and for using, so the listener must tell the two
            // apart.
            OnButtonClicked.Invoke(_type, _level);
        }

        void CB_OnViewDetailClick()
        {
            OnViewDetail.Invoke(_type, _level);
        }
    }
}
