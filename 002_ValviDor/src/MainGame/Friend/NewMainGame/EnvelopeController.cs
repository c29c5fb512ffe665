using UnityEngine;
using System;
using System.Collections;

namespace MainGame.Friend.NewMainGame
{
	/// <summary>
	/// 新主场景中的「好友请求信封图标」控制器。
	/// 处理收到/发出好友请求时的 UI 展示。
	/// </summary>
	public class EnvelopeController
		: MonoBehaviour
	{
		/// <summary>
		/// Serialized so the four avatar slots can be assigned in the Inspector as one group.
		/// </summary>
		[Serializable]
		public class UIElements
		{
			[Header("指定对家头像.")]
			public UIWidget TopAvatar;

			[Header("指定右侧玩家头像.")]
			public UIWidget RightAvatar;

			[Header("指定左侧玩家头像.")]
			public UIWidget LeftAvatar;

			[Header("指定玩家自己的头像.")]
			public UIWidget MyAvatar;
		}

		[Header("指定所需的 UI 元素.")]
		public UIElements Elements;

		private ValviDor.Model.PlaySceneData psd;
		private UIRoot uiroot;
		private GameObject prefab;

		private bool initializeOK;

		/// <summary>
		/// Handlers are subscribed before the required-component check, so they stay attached even
		/// when initialization fails; OnDestroy always tries to detach them.
		/// </summary>
		void Start()
		{
			initializeOK = false;
			try {
				// preload prefab..
				prefab = Resources.Load("Prefabs/FriendRequestEnvelopeIcon") as GameObject;

				// find the UIRoot..
				uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();

				// find required objects..
				if (uiroot != null) {
					psd = uiroot.gameObject.GetComponent<ValviDor.Model.PlaySceneData>();
				}
				else {
					throw new InvalidOperationException();
				}

				// Subscribing here must be matched by the unsubscription in OnDestroy, or a
				// reloaded scene leaves handlers pointing at a destroyed component.
				FriendManager.Instance.Events.OnNotificationOfNewRequestArrived += OnReceive;
				FriendManager.Instance.Events.OnRequestSent += OnSent;

				// ensure all req. components found..
				if (prefab == null || uiroot == null || psd == null) {
					// NOTE: It doesn't necessarily mean that something has gone wrong if any required component is missing.
					// eg. main scene is ACTUALLY reloaded, each time a game concludes.
					//
					throw new InvalidOperationException();
				}

				Logger.Log("Friend, envelope icon: initialization OK.");
				initializeOK = true;
			}
			catch {
				Logger.Log("Friend, envelope icon: initialization failed!");
			}
		}

		void OnDestroy()
		{
			try {
				FriendManager.Instance.Events.OnNotificationOfNewRequestArrived -= OnReceive;
				FriendManager.Instance.Events.OnRequestSent -= OnSent;
			}
			catch (Exception) {
				Logger.Log("Friend, envelope icon: destroy raised exception.");
			}
		}

		void OnReceive(uint from)
		{
			if (!initializeOK) {
				return;
			}

			// Only senders seated in the current game have an avatar; anyone else gets no
			// envelope.
			var fromWidget = MatchObjectByUin(from);
			if (fromWidget == null) {
				// oh, somebody not in game send request. There is no such widget..
				return;
			}

			var obj = NGUITools.AddChild(uiroot.gameObject, prefab);

			// set icon event..
			UIButton btn = obj.GetComponent<UIButton>();
			if (btn != null) {
				// Every click loads and adds a new request box under the first UIRoot found.
				btn.onClick.Add(new EventDelegate(delegate {
					var reqBoxPrefab = Resources.Load("Prefabs/FriendRequests") as GameObject;
					var root = UnityEngine.Object.FindObjectOfType<UIRoot>();
					var reqBox = NGUITools.AddChild(root.transform.gameObject, reqBoxPrefab);

					// anchor the mask background..
					var mask = reqBox.transform.Find("Mask").gameObject.GetComponent<UISprite>();
					// Zero offsets stretch the mask to exactly cover the root.
					mask.SetAnchor(root.gameObject, 0, 0, 0, 0);
				}));
			}

			// Incoming requests fly from the sender's avatar to the local player's avatar.
			StartCoroutine(Animate(fromWidget, Elements.MyAvatar, obj));
		}

		void OnSent(uint to)
		{
			if (!initializeOK) {
				return;
			}

			var toWidget = MatchObjectByUin(to);
			if (toWidget == null) {
				// oh, somebody not in game send request. There is no such widget..
				return;
			}

			var obj = NGUITools.AddChild(uiroot.gameObject, prefab);

			// start animation..
			StartCoroutine(Animate(Elements.MyAvatar, toWidget, obj));
		}

		#region handle animation of the envelope..

		/// <summary>
		/// Timeline: fade in over 0.2s, wait 0.7s, move over 0.7s, hold 4s, fade out over 0.3s,
		/// then destroy. That is about 5.9s in total.
		/// </summary>
		private IEnumerator Animate(UIWidget from, UIWidget to, GameObject obj)
		{
			// We using different w-space with widget position while doing animation
			// because they are no the same..
			var v3from = uiroot.transform.InverseTransformPoint(from.transform.position)
				+ GetEnvelopeIconOffsetByAvatar(from);
			var v3to = uiroot.transform.InverseTransformPoint(to.transform.position)
				+ GetEnvelopeIconOffsetByAvatar(to);

			// put the object..
			obj.transform.localPosition = v3from;

			// start animation..
			TweenAlpha tweenalpha = obj.AddComponent<TweenAlpha>();
			tweenalpha.from = 0;
			tweenalpha.to = 1;
			tweenalpha.duration = 0.2f;
			tweenalpha.PlayForward();

			yield return new WaitForSeconds(0.7f);

			TweenPosition tween = obj.AddComponent<TweenPosition>();
			tween.from = v3from;
			tween.to = v3to;
			tween.duration = 0.7f;
			// Stage 2 starts only after the move finishes, so the hold is counted from arrival.
			tween.SetOnFinished(delegate {
				StartCoroutine(Animate_Stage2(obj));
			});

			tween.PlayForward();
			yield break;
		}

		private IEnumerator Animate_Stage2(GameObject obj)
		{
			// wait for few seconds..
			yield return new WaitForSeconds(4);

			// start animation..
			TweenAlpha tweenalpha = obj.AddComponent<TweenAlpha>();
			tweenalpha.from = 1;
			tweenalpha.to = 0;
			tweenalpha.duration = 0.3f;
			// Destroying in the fade's finish callback removes the icon only once it is fully
			// transparent.
			tweenalpha.SetOnFinished(delegate {
				Destroy(obj);
			});
			tweenalpha.PlayForward();

			yield break;
		}

		/// <summary>
		/// Returns the widget filled by the player having specific Uin.
		/// </summary>
		private UIWidget MatchObjectByUin(uint uin)
		{
			// Seats whose isUserExit flag is set are skipped, so a player who left is never
			// matched.
			int? wid = null;

			for (var i = 0; i < 4; i++) {
				if (!psd.isUserExit[i]) {
					// find the playerdata object..
					var pd = PlayerDataMgr.Instance.M_PlayerData[i];
					if (pd != null && pd.playerUin == uin) {
						wid = i;
						break;
					}
				}
			}

			// I know this is dirty, but..
			if (wid.HasValue) {
				// Maps a seat index to a screen position: seat 1 is the local player's avatar,
				// seats 0, 2 and 3 are right, left and top.
				switch (wid.Value) {
					case 0: return Elements.RightAvatar;
					case 1: return Elements.MyAvatar;
					case 2: return Elements.LeftAvatar;
					case 3: return Elements.TopAvatar;
					default: throw new InvalidOperationException("unreachable branch reached");
				}
			}

			return null;
		}

		private Vector3 GetEnvelopeIconOffsetByAvatar(UIWidget widget)
		{
			// Offsets are in UIRoot-local units and place the icon beside each avatar. A widget
			// that is not one of the four gets no offset.
			if (ReferenceEquals(widget, Elements.MyAvatar)) return new Vector3(39, 0);
			if (ReferenceEquals(widget, Elements.TopAvatar)) return new Vector3(-51, -38);
			if (ReferenceEquals(widget, Elements.LeftAvatar)) return new Vector3(64, 43);
			if (ReferenceEquals(widget, Elements.RightAvatar)) return new Vector3(-51, 43);

			return default(Vector3);
		}

		#endregion
	}
}
