// Stands in for the Midas pay SDK: each pay window is closed without paying, so every order answers
// unpaid. Only a test's own call to PayNextOrderForTest lets the next order through.
using UnityEngine;

namespace Midas
{
    public static class MidasPay
    {
        private static bool payNext;

        /// <summary>For tests only: the next order is paid; later ones are unpaid again.</summary>
        public static void PayNextOrderForTest()
        {
            payNext = true;
        }

        /// <summary>Opens the pay window for the order; true when it was paid.</summary>
        public static bool Pay(string openId, string payToken, string pf, string pfKey, string product, string amount)
        {
            bool paid = payNext;
            payNext = false;
            Debug.Log("Midas: pay " + product + " " + amount + " for " + openId + " (pf " + pf + "): " + (paid ? "paid" : "unpaid"));
            return paid;
        }
    }
}
