/*
 * Holds pending friend requests: Request is a record fixed at construction, and RequestBox keeps
 * requests in a list and raises events on change. Add, Clear and Replace raise OnRefresh with a
 * read-only view of the list, then OnAnyModification. Remove raises OnRemove with the removed
 * request, then OnAnyModification. Lookup and removal match by Uin and act on the first match
 * only, since Add accepts duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValviDor.Friend
{
	#region type [ValviDor.Friend.Request]

	/// <summary>
	/// 好友请求对象类，用于保存并同步需要的信息。
	/// </summary>
	public class Request
	{
		/// <summary>
		/// Setters are private, so a Request cannot change after its constructor runs.
		/// </summary>
		public uint Uin { get; private set; }
		public TSDKPlatform AccountType { get; private set; }
		public string Nickname { get; private set; }
		public string AvatarUrl { get; private set; }
		public DateTime SendOn { get; private set; }

		public Request(uint uin, TSDKPlatform accountType, string nickname, string avatarUrl, DateTime sendOn)
		{
			Uin = uin;
			AccountType = accountType;
			Nickname = nickname;
			AvatarUrl = avatarUrl;
			SendOn = sendOn;
		}
	}

	public class RequestBox
	{
		#region properties..

		/// <summary>
		/// Only the starting capacity of the list; the list grows past it as needed.
		/// </summary>
		private const int EstimatedInitialCapacity = 30;

		private List<Request> Requests;

		#endregion

		#region events..

		public event Action<ReadOnlyCollection<Request>> OnRefresh;
		public event Action<Request> OnRemove;
		public event System.Action OnAnyModification;

		#endregion

		#region accessible members..

		public RequestBox()
		{
			Requests = new List<Request>(EstimatedInitialCapacity);
		}

		/// <summary>
		/// 获得所有好友请求的只读副本。
		/// </summary>
		public ReadOnlyCollection<Request> Get()
		{
			// ReadOnlyCollection wraps the live list rather than copying it, so a collection
			// handed to OnRefresh reflects later Add or Remove calls.
			return new ReadOnlyCollection<Request>(Requests);
		}

		/// <summary>
		/// 获得列表中好友请求的个数。
		/// </summary>
		public int Count { get { return Requests.Count; } }

		/// <summary>
		/// 向列表中添加一条好友请求。
		/// </summary>
		/// <param name="req">好友请求对象.</param>
		public void Add(Request req)
		{
			Requests.Add(req);

			if (OnRefresh != null)
				OnRefresh(Get());
			if (OnAnyModification != null)
				OnAnyModification();
		}

		/// <summary>
		/// 从列表里将指定 Uin 的好友请求移除，成功则返回真值。
		/// </summary>
		/// <param name="Uin">对应用户的 Uin.</param>
		public bool Remove(uint Uin)
		{
			Logger.Log(string.Format("Friend, RequestBox: Remove {0}", Uin));
			// try to find the index by uin..
			var index = Requests.FindIndex(x => x.Uin == Uin);
			// FindIndex gives -1 when no request has this Uin; then no event fires and false is
			// returned.
			if (index != -1) {
				Logger.Log("Friend, RequestBox: Remove FOUND");
				var req = Requests[index];
				Requests.RemoveAt(index);
				if (OnRemove != null)
					OnRemove(req);
				if (OnAnyModification != null)
					OnAnyModification();
				return true;
			}

			Logger.Log("Friend, RequestBox: Remove NOT Found");
			return false;
		}

		/// <summary>
		/// 从列表里将指定的好友请求移除，成功则返回真值。
		/// </summary>
		/// <param name="req">好友请求对象.</param>
		public bool Remove(Request req)
		{
			return Remove(req.Uin);
		}

		/// <summary>
		/// 清空列表的所有内容。
		/// </summary>
		public void Clear()
		{
			Requests.Clear();
			if (OnRefresh != null)
				OnRefresh(Get());
			if (OnAnyModification != null)
				OnAnyModification();
		}

		/// <summary>
		/// 检查并获得列表中的某个好友请求对象。
		/// </summary>
		/// <returns>如果找到目标，返回 <strong>Request</strong> 对象，否则返回 <strong>null</strong>.</returns>
		/// <param name="Uin">对应用户的 uin。</param>
		public Request Find(uint Uin)
		{
			var index = Requests.FindIndex(x => x.Uin == Uin);
			return index != -1 ? Requests[index] : null;
		}

		/// <summary>
		/// 使用给定集合同列表中的所有成员相替换。
		/// </summary>
		/// <param name="reqs">同目标相兼容的请求集合.</param>
		public void Replace(IEnumerable<Request> reqs)
		{
			Requests.Clear();
			// reqs must not be null: the list is already cleared, so a throwing InsertRange leaves
			// it empty with no event raised.
			Requests.InsertRange(0, reqs);
			if (OnRefresh != null)
				OnRefresh(Get());
			if (OnAnyModification != null)
				OnAnyModification();
		}

		#endregion
	}

	#endregion
}
