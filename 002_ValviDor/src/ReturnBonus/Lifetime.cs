using UnityEngine;

namespace ReturnBonus
{
    /// <summary>
    /// Holds the return-bonus data for as long as its object lives, and the adapter that talks to
    /// the server about it. Panels find it in the scene.
    /// </summary>
    public class Lifetime : MonoBehaviour
    {
        public Adapter Adapter = new Adapter();
        public Data Data = new Data();
    }

    /// <summary>
    /// Entry 0 of TaskBonusAmount is the login bonus, 1 to 3 the bonuses of days one to three;
    /// TaskStatus has one entry per task in the same order.
    /// </summary>
    public class Data
    {
        public int[] TaskBonusAmount = new int[4];
        public int TaskRequiredGamesPerDay;
        public int LeaveDays;
        public int[] TaskStatus = new int[4];
    }

    public delegate void Callback(object context, object data);
}
