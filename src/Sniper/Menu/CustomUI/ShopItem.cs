/*
 * Represents one shop offer configured in the inspector. OnEnable chooses between the plain price
 * label and the label with a message, then fills it: ad offers show Message, Donate items show the
 * store's localized price or fall back to Price with "$", and others show Price with "$". OnClick
 * plays an ad and shows the reward window when the ad finishes, or starts a store purchase for
 * Donate items. Items that are neither ad offers nor Donate items do nothing on click.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;
using UnityEngine.Advertisements;

namespace Sniper.Menu.CustomUI
{
    public class ShopItem : MonoBehaviour
    {
        /// <summary>
        /// The store product id, used both for the localized price lookup and for the purchase.
        /// </summary>
        public string _productID;
        public float Price;
        public CurrencyType CurrencyToSpend;
        public CurrencyType CurrencyToGet;
        public int ValueToGet;
        public Texture2D Icon;
        public string Message;
        public bool ForAds;

        [SerializeField] private Image _currencyPreview;

        [SerializeField] private Text _valueToGetText;
        [SerializeField] private Text _valueToSpendTextNoMessage;
        [SerializeField] private Text _valueToSpendTextWithMessage;
        [SerializeField] private Text _message;

        [SerializeField]
        private Texture2D[] _currencyIcons;

        private Sprite _iconSprite;

        private void OnEnable()
        {
            if (ForAds)
            {
                // Ad offers reuse the no-message label to show Message in place of a price.
                _valueToSpendTextWithMessage.transform.parent.gameObject.SetActive(false);
                _valueToSpendTextNoMessage.transform.parent.gameObject.SetActive(true);
                _valueToSpendTextNoMessage.text = Message;
            }
            else
            {
                // An empty Message selects the layout without the message text.
                if (Message.Equals(string.Empty))
                {
                    _valueToSpendTextWithMessage.transform.parent.gameObject.SetActive(false);
                    _valueToSpendTextNoMessage.transform.parent.gameObject.SetActive(true);

                    //кидаем в склейку цен гугла
                    if (CurrencyToSpend == CurrencyType.Donate)
                    {
                        // When the store returns no price string, the fallback is Price with a
                        // dollar sign: 4.99 shows "4.99$".
                        string price = Purchaser.Instance.GetLocalizedPrice(_productID);
                        if (!string.IsNullOrEmpty(price))
                            _valueToSpendTextNoMessage.text = price;
                        else
                            _valueToSpendTextNoMessage.text = Price.ToString() + "$";
                    }
                    else
                    {
                        _valueToSpendTextNoMessage.text = Price.ToString() + "$";
                    }
                }
                else
                {
                    _valueToSpendTextNoMessage.transform.parent.gameObject.SetActive(false);
                    _valueToSpendTextWithMessage.transform.parent.gameObject.SetActive(true);
                    if (CurrencyToSpend == CurrencyType.Donate)
                    {
                        string price = Purchaser.Instance.GetLocalizedPrice(_productID);
                        if (!string.IsNullOrEmpty(price))
                            _valueToSpendTextWithMessage.text = Purchaser.Instance.GetLocalizedPrice(_productID);
                        else
                            _valueToSpendTextWithMessage.text = Price.ToString() + "$";
                    }
                    else
                    {
                        _valueToSpendTextWithMessage.text = Price.ToString() + "$";
                    }
                    _message.text = Message;
                }
            }

            // The format groups digits in threes with spaces: 1500000 becomes "1 500 000".
            _valueToGetText.text = ValueToGet.ToString("### ### ###");
            Destroy(_iconSprite); //the one made at the last enable
            _currencyPreview.sprite = _iconSprite = Sprite.Create(Icon, new Rect(0, 0, Icon.width, Icon.height), new Vector2(0.5f, 0.5f));
        }

        public void OnClick()
        {
            if (ForAds)
            {
                Advertisement.Show(new ShowOptions()
                {
                    resultCallback = delegate(ShowResult result)
                    {
                        // Only a fully watched ad grants the currency; a skipped or failed ad
                        // grants nothing.
                        if (result == ShowResult.Finished)
                        {
                            MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious,
                                new object[] { CurrencyToGet, ValueToGet, "shop_money_for_ad" });
                        }
                    }
                });
            }
            else
            {
                if (CurrencyToSpend == CurrencyType.Donate)
                    Purchaser.Instance.BuyItem(_productID);
            }
        }
    }
}
