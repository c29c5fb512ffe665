/*
 * Calls Data.Refresh at once and then every 60 seconds for as long as this object exists, stopping
 * when it is destroyed.
 */
using System.Collections;
using UnityEngine;

namespace MyBag
{
	public class MyBagRefresh : MonoBehaviour
	{
		private const int REFRESH_INTERVAL = 60; // 60s

		private IEnumerator refreshCoroutine;

		void Awake()
		{
			refreshCoroutine = OnIntervalRefresh();
			StartCoroutine(refreshCoroutine);
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}

		private IEnumerator OnIntervalRefresh()
		{
			while (true)
			{
				Data.Refresh(null, null);

				yield return new WaitForSeconds(REFRESH_INTERVAL);
			}
		}
	}
}
