using System;
using UnityEngine;

public static class UpdateCritieria {

    /// <summary>
    /// Filled anew by ParseSaveUpdateInfo on every FilterAndShow call and null before the first
    /// one, so the lookups in FilterAndShow depend on that call running first.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, string> m_saveUpdateInfoMap ;

    /// <summary>
    /// Reset to false at the start of every ParseLogCFGUpdateInfo and set true only when the
    /// config's cUpdateFromYYB parses to 1, so its value reflects the most recent config parse.
    /// </summary>
    public static bool ifCanUpdateFromYYB;
	public class UpdateInfo {
		public bool isValid;
		public bool isSmartUpdate;
		public string Url;
		public string notice_title;
		public string notice_content;
		public UpdateWay way;

		/// <summary>
		/// The defaults describe "no update": not valid, way None, and a Url of "-", which is the
		/// same marker the config path lookups return when nothing is found.
		/// </summary>
		public UpdateInfo () {
			isValid = false;
			isSmartUpdate = false;
			Url = "-";
			way = UpdateWay.None;
			notice_content = string.Empty;
			notice_title = "版本更新";
		}
	}

	public enum UpdateWay
    {
        Compelled = 0,
        Alternative = 1,
        None = 2
    }

	/// <summary>
	/// True only when the config path resolves and some patch's VER equals the running version.
	/// Unlike ParseLogCFGUpdateInfo, this does not try the backup path when the first lookup
	/// returns "-".
	/// </summary>
	public static bool isSmartUpdate() {
		bool result = false;
        string cachePath = SerializeCFGPath.GetWhiteListPath ("-");
        if (!cachePath.Equals ("-")) {
			AndroidUpdateCFGParser parser = new AndroidUpdateCFGParser (cachePath);
			UpdateCfg cfg = parser.UpdateCFG;
			if (cfg != null) {
				foreach (PatchConfig patch in cfg.patches) {
					if (Ver0.Current == new Ver0(patch.VER)) {
						result = true;
						break;
					}
				}
			}
		}
		return result;
    }

    public static bool Filter(UpdateWay type)
    {
        UpdateInfo info;
        return Filter(type, out info);
    }

    /// <summary>
    /// Always starts from a fresh UpdateInfo and reparses the config. It returns true only when the
    /// info is valid and its way equals the requested type, so asking for None always yields false.
    /// The out info is filled even when the result is false.
    /// </summary>
    public static bool Filter(UpdateWay type, out UpdateInfo info) {
        info = new UpdateInfo ();
        ParseLogCFGUpdateInfo (ref info);
        if (info.isValid) {
            if (type == UpdateWay.Alternative && info.way == UpdateWay.Alternative) {
                return true;
            } else if (type == UpdateWay.Compelled && info.way == UpdateWay.Compelled) {
                return true;
            }
            return false;
		} else {
			return false;
		}
	}

    public static bool FilterAndShow(UpdateWay type, out GameObject popupObj)
    {
        UpdateInfo info;
        // Filter must run before the flag check below, because it is what refreshes
        // ifCanUpdateFromYYB.
        bool canUpdate = Filter(type,out info);

        GameObject newPopup = null;
        ParseSaveUpdateInfo();
        Logger.Log("Tobin Add For YYB Update!");
        if(ifCanUpdateFromYYB)//如果服务器允许使用预安装，看当前包有无该字段
        {
            if(m_saveUpdateInfoMap.ContainsKey("updateMethod"))
            {
                // Update method "1" or "2" forces canUpdate to true even if Filter refused. The
                // async call may hand back a popup, and that suppresses the normal notice below.
                if("2"==m_saveUpdateInfoMap["updateMethod"]||"1"==m_saveUpdateInfoMap["updateMethod"])
                {
                    Logger.Log("m_enableSaveUpdate is true, and saveupdate is 2, we use it.");
                    canUpdate = true;
                    UpdateYYBSave.AysncUpdateInfo(m_saveUpdateInfoMap,true,info.way, info.Url, out newPopup);
                }
            }
        }

        // A notice is shown only when nothing has produced a popup yet. If canUpdate was forced by
        // the branch above, info may still be the invalid default.
        if (canUpdate && newPopup==null)
        {
            if (type == UpdateWay.Alternative)
            {
                UpdateAlternative.ShowUpdateNotice(info.notice_content, info.notice_title, info.Url, out newPopup);
            }
            else if (type == UpdateWay.Compelled)
            {
                UpdateCompelled.ShowUpdateNotice(info.notice_content, info.notice_title, info.Url, out newPopup);
            }
            else
            {
                throw new InvalidOperationException("unreachable");
            }
        }

        popupObj = newPopup;
        return canUpdate;
    }

	/// <summary>
	/// Exact list matches win first, and compelled is checked before alternative. Only then are the
	/// thresholds compared. The result stays false on the threshold path and in the catch, so it is
	/// true only after an early list match.
	/// </summary>
	public static bool ParseLogCFGUpdateInfo(ref UpdateInfo info) {
		bool result = false;
        ifCanUpdateFromYYB = false;
        string cachePath = SerializeCFGPath.GetWhiteListPath ("-");
        Logger.Log ("UpdateApp LogConfig path:" + cachePath);
        if (cachePath.Equals("-"))//如果没有找到，说明从服务器未下载，尝试从备份目录寻找
        {
            cachePath = SerializeCFGPath.GetPossibleWhiteListPath ("-");
        }
        Logger.Log ("UpdateApp (p)LogConfig path:" + cachePath);
        if (!cachePath.Equals ("-")) {
			AndroidUpdateCFGParser parser = new AndroidUpdateCFGParser (cachePath);
			UpdateCfg cfg = parser.UpdateCFG;

			if (cfg != null) {
				Logger.Log ("UpdateApp LogConfig is valid");
				try {
                    Ver0 currentVer = Ver0.Current;
					foreach(string s in cfg.compelledUpdateList) {
                        Ver0 ver = new Ver0 (s);
						if (ver == currentVer) {
							SetUpdateInfo (cfg, true, ref info);
							return true;
						}
					}

					foreach(string s in cfg.alternativeUpdateList) {
                        Ver0 ver = new Ver0 (s);
						if (ver == currentVer) {
							SetUpdateInfo (cfg, false, ref info);
							return true;
						}
					}

					// Example: with c = 2.0, a = 3.0 and a current version of 2.5, c < a and 2.0
					// <= 2.5 < 3.0, so an alternative update is chosen. A current version of 1.5
					// gives compelled, and 3.0 gives none.
					Ver0 c = new Ver0 (cfg.compelledUpdateThreshold);
					Ver0 a = new Ver0 (cfg.alternativeUpdateThreshold);
					if (c == a) {
						info.isValid = false;
					} else if (c < a) {
						if (currentVer < c) {
							SetUpdateInfo (cfg, true, ref info);
						} else if (currentVer >= c && currentVer < a) {
							SetUpdateInfo (cfg, false, ref info);
						} else {
							info.isValid = false;
						}
					} else {
						// When c > a, the alternative range is empty and only versions below c get
						// a compelled update.
						if (currentVer < c) {
							SetUpdateInfo (cfg, true, ref info);
						} else {
							info.isValid = false;
						}
					}
				} catch {
					// Any exception from version parsing lands here, and info keeps whatever was
					// set before it.
					Logger.Log ("UpdateApp LogConfig Version failed");
					result = false;
				}
				// Reached only when no list entry matched, because matches return early and leave
				// ifCanUpdateFromYYB false.
				if(cfg!=null)
				{
					int temp = 0;
					// On null or non-numeric text TryParse leaves temp at 0, so the flag stays
					// false.
					int.TryParse(cfg.cUpdateFromYYB,out temp);
					if(temp==1)
					{
						ifCanUpdateFromYYB = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The URL defaults to apkURL. The first patch whose VER equals the current version replaces it
	/// and marks the update as smart.
	/// </summary>
	private static void SetUpdateInfo(UpdateCfg cfg, bool isCompelled, ref UpdateInfo info) {
		try {
            Ver0 currentVer = Ver0.Current;
			info.isValid = true;
			if (isCompelled) {
				info.way = UpdateWay.Compelled;
				info.notice_content = cfg.cUpdateTips;
				info.notice_title = cfg.cUpdateTitle;
            } else {
				info.way = UpdateWay.Alternative;
				info.notice_content = cfg.aUpdateTips;
				info.notice_title = cfg.aUpdateTitle;
			}
			info.isSmartUpdate = false;
			info.Url = cfg.apkURL;
			foreach(PatchConfig patch in cfg.patches) {
				Ver0 ver = new Ver0 (patch.VER);
				if (ver == currentVer) {
					info.isSmartUpdate = true;
					info.Url = patch.URL;
					break;
				}
			}
		} catch {
			Logger.Log ("UpdateApp LogConfig Patch Version failed");
			// A failed version parse marks the info invalid, even though way and texts may already
			// be set.
			info.isValid = false;
		}
        Logger.Log ("UpdateApp LogConfig Info");
        Logger.Log ("UpdateApp LogConfig Method:" + info.way.ToString());
        Logger.Log ("UpdateApp LogConfig URL:" + info.Url);
        Logger.Log ("UpdateApp LogConfig isSmartWay:" + info.isSmartUpdate);
        Logger.Log ("UpdateApp LogConfig isValid:" + info.isValid);
        Logger.Log ("UpdateApp LogConfig Content:" + info.notice_content);
        Logger.Log ("UpdateApp LogConfig Title:" + info.notice_title);
    }

    public static void CheckSaveUpdate()
    {
        // Goes through Unity's AndroidJavaClass, so this works only on an Android player.
        AndroidJavaClass jc = new AndroidJavaClass("com.tencent.msdk.api.WGPlatform");
        jc.CallStatic("WGCheckNeedUpdate");
    }

    /// <summary>
    /// Entries are split on ';' and then on '^'. Any entry without exactly one '^' is skipped, and
    /// a later duplicate key overwrites the earlier one. For example, "updateMethod^2;bad;x^y"
    /// yields updateMethod=2 and x=y.
    /// </summary>
    private static void ParseSaveUpdateInfo()
    {
        Logger.Log("Tobin Add For ParseSaveUpdateInfo!");
        string saveUpdateInfo = UpdateProgressCallback.SaveUpdateInfo;
        string[] updateInfoSet = saveUpdateInfo.Split(';');
        m_saveUpdateInfoMap = new System.Collections.Generic.Dictionary<string, string>();
        foreach(string info in updateInfoSet)
        {
            string[] pair = info.Split('^');
            if(pair.Length!=2)
            {
                Logger.Log("Tobin Add For ParseSaveUpdateInfo fail!");
                continue;
            }
            m_saveUpdateInfoMap[pair[0]] = pair[1];
            Logger.Log("Tobin Add For ParseSaveUpdateInfo success!");
        }
    }
}
