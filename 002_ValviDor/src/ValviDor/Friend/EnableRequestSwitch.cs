/*
 * Holds the local copy of the receive-friend-requests preference: FetchServerValue and
 * SetServerValue go through the Adapter, and the server's read reply stores the value through
 * SetLocalValue, which raises OnLocalValueChange.
 */
namespace ValviDor.Friend {
    public class EnableRequestSwitch {
        private bool ServerConfigValue;
        private FriendManager Manager;
        private Adapter Adapter;
        public event System.Action OnLocalValueChange;

        public EnableRequestSwitch(FriendManager manager, Adapter adapter)
        {
            this.Manager = manager;
            this.Adapter = adapter;
            // Defaults to true until a server read reply arrives.
            this.ServerConfigValue = true;
        }

        /// <summary>
        /// 是否开启好友申请
        /// </summary>
        public bool Value {
            get {
                // Guests always read false, whatever value is stored.
                return (LoginManager.IsGuest ? false : ServerConfigValue);
            }
        }

        public void FetchServerValue()
        {
            Adapter.GetPreferenceReceiveRequest();
        }
        public void SetServerValue(bool value)
        {
            Adapter.SetPreferenceReceiveRequest(value);
        }
        public void SetLocalValue(bool value)
        {
            ServerConfigValue = value;

            if (this.OnLocalValueChange != null)
            {
                OnLocalValueChange();
            }
        }
    }
}
