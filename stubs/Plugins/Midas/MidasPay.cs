// Stands in for the Midas pay SDK: each pay window is closed without paying, so every order answers
// unpaid. Only a test's own call to PayNextOrderForTest lets the next order through. Its marketing
// info is the rate and the offers it holds (none unless a test adds them).
using System.Collections.Generic;
using UnityEngine;

namespace Midas
{
    public static class MidasPay
    {
        private static bool payNext;

        /// <summary>Diamonds to one unit of money.</summary>
        public const int Rate = 10;

        /// <summary>The first-purchase offer, or null.</summary>
        public static Offer FirstPurchase;

        /// <summary>The offers on an amount of diamonds.</summary>
        public static readonly List<Offer> Offers = new List<Offer>();

        /// <summary>A marketing offer on Num diamonds: a bonus rate (SendType 1) or number (SendType 2), and gifts.</summary>
        public class Offer
        {
            public int Num;
            public int SendType;
            public int SendRate;
            public int SendNum;
            public bool Only;
            public List<string> ExSend;
        }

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
