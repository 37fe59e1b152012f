// Stand-in for the store's billing service: no payment can be made here, so it always answers
// unpaid. Only a test's own call may set answerPaid.
using System;

public static class Billing
{
    public static bool answerPaid = false;

    public static void Pay(string goodsId, Action<bool> callBack)
    {
        callBack(answerPaid);
    }
}
