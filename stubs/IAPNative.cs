// Stand-in for the store's native billing plugin behind IOSIAPPluginUtil: it answers every purchase unpaid
// (OnIAPFailed to the object named "IAPManager", as the native side would send it) unless a test has called
// AnswerPaid(true), then OnIAPSucceeded. Create and Restore only print.
using UnityEngine;

public static class IAPNative
{
    static bool sAnswerPaid;

    public static void Create(string[] ids)
    {
        Debug.Log("Store: products " + string.Join(", ", ids));
    }

    public static void Buy(string id)
    {
        string answer = sAnswerPaid ? "OnIAPSucceeded" : "OnIAPFailed";
        Debug.Log("Store: buy " + id + " -> " + answer);
        GameObject.Find("IAPManager").SendMessage(answer, id);
    }

    public static void Restore()
    {
        Debug.Log("Store: restore");
    }

    // For tests only: how the store answers the next purchases.
    public static void AnswerPaid(bool paid)
    {
        sAnswerPaid = paid;
    }
}
