/*
 * Stores a countdown value and caches this object's UILabel on Start.
 */
using UnityEngine;

public class StoreCountTime : MonoBehaviour {

		public int countTime;

		private UILabel countTimeLabel;

		void Start(){
				countTimeLabel = GetComponent<UILabel>();
		}
}
