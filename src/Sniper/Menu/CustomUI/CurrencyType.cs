/*
 * Enumerates currencies with implicit values: coins 0, dollars 1, Donate 2.
 */
namespace Sniper.Menu.CustomUI
{
    public enum CurrencyType
    {
        coins,
        dollars,
        Donate
    }
}
