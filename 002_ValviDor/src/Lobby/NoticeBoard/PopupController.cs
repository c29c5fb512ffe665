/*
 * Shows lobby notices from the notice service one at a time, at most once per user id in a
 * process. Start loads the notices into a queue, or ends at once if LocalStorage.Uin equals the id
 * seen last time. Iterate then takes one notice, checks it, and opens a text or image board. The
 * board's WithEvents.Destroy event calls Iterate again, so the boards appear in sequence. Start
 * also registers ClearQueue with NoticeGotoController, so following a notice link empties the
 * queue; once the queue runs dry after that, the PopupsController is told to terminate instead of
 * only this object being destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Lobby.NoticeBoard {

	public sealed class PopupController : UnityEngine.MonoBehaviour {

		private const string LOGPREFIX = "Notice Board, Popup: ";
        /// <summary>
        /// Set by ClearQueue and reset each time a board is shown. Iterate reads it once the queue
        /// is empty to choose between PopupsController.Terminate and OnEnd.
        /// </summary>
        private bool m_Terminate = false;

		/// <summary>
		/// Stays null when the service returns no notices. Iterate treats null and empty the same
		/// way.
		/// </summary>
		private Queue<Apollo.ApolloNoticeData> noticeQueue;

		private void Start() {
            // Load runs before Iterate because it fills the queue. When Load ends early, the queue
            // stays null, so Iterate goes straight to its empty-queue branch.
            Load();
			this.Iterate();

          NoticeGotoController.Instance.GotoClearNotice = new System.Action(ClearQueue);
		}

		private void OnEnd() {
			DestroyMyself();
		}
	
		private void DestroyMyself() {
			Destroy(gameObject);
		}

        /// <summary>
        /// Static, so it outlives each controller instance. It starts at 0, so the first entry with
        /// a non-zero Uin shows notices. Re-entering with the same Uin skips them, and switching to
        /// a different Uin shows them again.
        /// </summary>
        private static uint lastUin = 0;
		private void Load() {
		  Logger.Log(LOGPREFIX + "Uin: Last = {0}, Current = {1}", lastUin, LocalStorage.Uin);
		  if (lastUin != LocalStorage.Uin) {
		    lastUin = LocalStorage.Uin;

		  } else {
		    Logger.Log(LOGPREFIX + "Same Uin to last time entering lobby - don't show notice board.");
            
            OnEnd();
		    return;
		  }

			var noticeService = Apollo.IApollo.Instance.GetService( Apollo.NoticeService.ServiceName ) as Apollo.INotice;
			var noticeInfo = new Apollo.ApolloNoticeInfo();
			// Asks for all notice types in scene "2", the same scene string VerifyNotice requires.
			noticeService.GetNoticeData( Apollo.APOLLO_NOTICETYPE.APO_NOTICETYPE_ALL, "2", ref noticeInfo );

			if ( noticeInfo.DataList.Count > 0 )
				noticeQueue = new Queue<Apollo.ApolloNoticeData>( noticeInfo.DataList );
		}

		/// <summary>
		/// Shows at most one board per call. A notice that fails the checks or fails to open makes
		/// the method call itself at once for the next notice, so n bad notices in a row nest n
		/// calls. A board that opens hooks this method to its destroy event instead.
		/// </summary>
		private void Iterate() {
		  if ( null != noticeQueue && noticeQueue.Count > 0 ) {
				Logger.Log( LOGPREFIX + "Iteration: {0} notice(s) pending.", noticeQueue.Count );

				var notice = noticeQueue.Dequeue();
				if ( VerifyNotice( notice ) ) {
					Logger.Log( LOGPREFIX + "Notice valid." );

					try {
						GameObject newObj = null;
						bool succeeded = false;
						// Only text and image types are handled. Any other type leaves succeeded
						// false, although VerifyNotice already rejects those types.
						switch (notice.ContentType) {
							case Apollo.APOLLO_NOTICE_CONTENTTYPE.APO_CONTENTTYPE_TEXT:
								succeeded = global::NoticeBoard.ShowNotice( notice, out newObj );
								break;
							case Apollo.APOLLO_NOTICE_CONTENTTYPE.APO_CONTENTTYPE_IMAGE:
								succeeded = NoticePicBoard.ShowNotice(notice, out newObj);
								break;
						}

						// Failures are raised as InvalidOperationException so the handler below
						// logs them and moves on to the next notice. ShowNotice returns false when
						// level 1 isn't loaded or a level is loading.
						if (!succeeded) {
							throw new System.InvalidOperationException( "Instantiate failed!" );
						}

						WithEvents.Destroy eve = newObj.GetComponent<WithEvents.Destroy>();
						// Without this component nothing would call Iterate again and the sequence
						// would stop, so the board is removed and the next notice is tried.
						if ( eve == null ) {
							Destroy( newObj );
							throw new System.InvalidOperationException( "WithEvents.Destroy is absent!" );
						}

						// Cleared whenever a board is shown, so only a ClearQueue made while this
						// board is up leads to PopupsController.Terminate.
						m_Terminate = false;
						eve.Event += this.Iterate;
					} catch ( System.InvalidOperationException ioe ) {
						Logger.Log( LOGPREFIX + ioe.Message );
						this.Iterate();
					}
				} else {
					Logger.Log( LOGPREFIX + "Notice invalid - showing next notice." );
					this.Iterate();
				}
			} else {
                Logger.Log(LOGPREFIX + "Iteration: No notice pending - destroying controller.");
                if(m_Terminate) {
                    PopupsController popub = PopupsController.Find();
                    if(popub) {
                        popub.Terminate();
                    }
                } else {
				    this.OnEnd();
                }
			}
            }

        /// <summary>
        /// Invoked through NoticeGotoController.Show when a link is followed. The board is
        /// destroyed right after, and the Iterate that follows finds the queue empty with
        /// m_Terminate set.
        /// </summary>
        private void ClearQueue()
        {
            noticeQueue.Clear();
            m_Terminate = true;
        }

		/// <summary>
		/// Accepts a notice only if it passes three checks in order: scene "2", text or image
		/// content, and the current timestamp inside [StartTime, EndTime] inclusive. StartTime and
		/// EndTime are parsed as whole seconds. Example: start 1000 and end 2000 give true at 2000
		/// and false at 2001. A non-numeric time makes long.Parse throw FormatException, which the
		/// InvalidOperationException handler in Iterate does not catch.
		/// </summary>
		private bool VerifyNotice( Apollo.ApolloNoticeData notice ) {
            if (notice.MsgScene == "2")
            {
                if (notice.ContentType == Apollo.APOLLO_NOTICE_CONTENTTYPE.APO_CONTENTTYPE_TEXT ||
                    notice.ContentType == Apollo.APOLLO_NOTICE_CONTENTTYPE.APO_CONTENTTYPE_IMAGE)
                {
                    long time_stamp = this.GetCurrentTimestamp();
                    long start_time = long.Parse(notice.StartTime);
                    long end_time = long.Parse(notice.EndTime);
                    Logger.Log(LOGPREFIX + "Notice is available from {0} to {1}. (Current timestamp: {2})", start_time, end_time, time_stamp);
                    if (start_time <= time_stamp && time_stamp <= end_time)
                    {
                        return true;
                    }
                    else
                    {
						Logger.Log(LOGPREFIX + "Notice is not in its available time range.");
                        return false;
                    }
                }
                else
                {
					Logger.Log(LOGPREFIX + "Notice type is not supported. (Type: {0})", System.Enum.GetName(typeof(Apollo.APOLLO_NOTICE_CONTENTTYPE), notice.ContentType));
                    return false;
                }
            }
            else
            {
				Logger.Log(LOGPREFIX + "Scene mismatch. (Scene: {0})", notice.MsgScene);
                return false;
            }
		}

		/// <summary>
		/// Returns whole seconds since 1970-01-01, cut down from fractional seconds by the cast.
		/// For example, a ct of 1970-01-02 00:00:00 gives 86400.
		/// </summary>
		private long GetCurrentTimestamp() {
			System.DateTime ct = new System.DateTime();
			// ServerTimeSpan equal to TimeSpan.MinValue means no server time is known, so local
			// time converted to UTC is used.
			if ( LocalStorage.ServerTimeSpan == System.TimeSpan.MinValue ) {
				ct = System.DateTime.Now;
				ct = System.TimeZoneInfo.ConvertTimeToUtc(ct);
				Logger.Log(LOGPREFIX + "Server time unavailable, using local time:" + ct.ToString("yyyy\\/MM\\/dd HH:mm:ss")); 
			} else {
				ct = LocalStorage.ToServerTime(System.DateTime.Now);

				// The server-time branch subtracts a fixed 8-hour offset before the epoch
				// subtraction below.
				System.TimeSpan offset = new System.TimeSpan(8, 0 ,0);
				ct -= offset;

				Logger.Log(LOGPREFIX + "Server time:" + ct.ToString("yyyy\\/MM\\/dd HH:mm:ss")); 
			}

			System.DateTime hourZero = new System.DateTime(1970, 1, 1, 0, 0, 0);
			return (long)ct.Subtract(hourZero).TotalSeconds;
		}
	}
}
