// Stand-in for the store's native billing plugin behind IOSIAPPluginUtil: it answers every purchase unpaid
// (OnIAPFailed to the object named "IAPManager", as the native side would send it) unless a test has called
// AnswerPaid(true), then OnIAPSucceeded.
using UnityEngine;

public static class IAPNative
{
    static bool sAnswerPaid;

    public static void Buy(string id)
    {
        string answer = sAnswerPaid ? "OnIAPSucceeded" : "OnIAPFailed";
        Debug.Log("Store: buy " + id + " -> " + answer);
        GameObject.Find("IAPManager").SendMessage(answer, id);
    }

    // For tests only: how the store answers the next purchases.
    public static void AnswerPaid(bool paid)
    {
        sAnswerPaid = paid;
    }
}
