// Stand-in for the Umeng analytics client: each event prints one line instead of being sent.
using System.Globalization;
using UnityEngine;

public enum EUmengPaySource
{
    AppStore_Or_GooglePay,
}

public static class UmengMgr
{
    public static void StartLevel(string level) { Debug.Log("Umeng: StartLevel " + level); }
    public static void FinishLevel(string level) { Debug.Log("Umeng: FinishLevel " + level); }
    public static void FailedLevel(string level) { Debug.Log("Umeng: FailedLevel " + level); }

    public static void Bonus(string item, int num, double price, int source)
    {
        Debug.Log("Umeng: Bonus " + item + " x" + num + " price " + F(price) + " source " + source);
    }

    public static void Use(string item, int num, double price)
    {
        Debug.Log("Umeng: Use " + item + " x" + num + " price " + F(price));
    }

    public static void Pay(double cash, string item, int num, double price, EUmengPaySource source)
    {
        Debug.Log("Umeng: Pay " + F(cash) + " for " + item + " x" + num + " price " + F(price) + " via " + source);
    }

    // Prices come in as float; print them as written (0.99, not 0.9900000095).
    static string F(double value)
    {
        return ((float)value).ToString(CultureInfo.InvariantCulture);
    }
}
