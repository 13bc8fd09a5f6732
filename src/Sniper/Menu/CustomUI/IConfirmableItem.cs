/*
 * Lets an item report its price and which currency pays for it.
 */
namespace Sniper.Menu.CustomUI
{
    public interface IConfirmableItem
    {
        float GetPrice();
        CurrencyType GetCurrency();
    }
}
