using UnityEngine;

namespace ReturnBonus
{
    /// <summary>
    /// The return-bonus step of the lobby popups. Holds the return-bonus data for as long as its
    /// object lives, and the adapter that talks to the server about it; panels find it in the scene.
    /// When the server says the player comes back after days away, it reads the bonus values and
    /// opens the panel under itself, and ends when the panel closes; otherwise it ends at once.
    /// </summary>
    public class Lifetime : MonoBehaviour
    {
        private const string LOGPREFIX = "Return Bonus, Lifetime: ";
        private const float TIMEOUT = 10f;

        public Adapter Adapter = new Adapter();
        public Data Data = new Data();

        private void Start()
        {
            Adapter.Check(Checked, Failed, this, TIMEOUT);
        }

        private void Checked(object context, object data)
        {
            if (this == null) return;
            Data.LeaveDays = ((Response.Check)data).leaveDays;
            Adapter.ReadConfigValues(ConfigValuesRead, Failed, this, TIMEOUT);
        }

        private void ConfigValuesRead(object context, object data)
        {
            if (this == null) return;
            Response.ConfigValues values = (Response.ConfigValues)data;
            Data.TaskBonusAmount = values.bonusAmount;
            Data.TaskRequiredGamesPerDay = values.requiredGamesPerDay;
            GameObject panel = NGUITools.AddChild(gameObject, Resources.Load("Prefabs/Popup/ReturnBonus") as GameObject);
            panel.GetComponent<WithEvents.Destroy>().Event += () => { if (this != null) Destroy(gameObject); };
        }

        private void Failed(object context, object data)
        {
            Logger.Log(LOGPREFIX + "No return bonus to show.");
            if (this != null) Destroy(gameObject);
        }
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
