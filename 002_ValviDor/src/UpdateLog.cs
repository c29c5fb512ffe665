/*
 * Plain data holders for update settings: thresholds, version lists, notice texts and titles,
 * patch entries that each pair a version with a URL, and the package URL. The constructor starts
 * every list empty rather than null.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateCfg {
    public string compelledUpdateThreshold;
    public string alternativeUpdateThreshold;
    public List<string> alternativeUpdateList;
    public List<string> compelledUpdateList;

    public string cUpdateTips;
    public string cUpdateFromYYB;
    public string aUpdateTips;
    public string cUpdateTitle;
    public string aUpdateTitle;

    public List<PatchConfig> patches;
    public string apkURL;

    public UpdateCfg() {
        alternativeUpdateList = new List<string>();
        compelledUpdateList = new List<string>();
        patches = new List<PatchConfig>();
    }
}

public class PatchConfig {
    public PatchConfig () {
    }

    public string VER { get; set; }
    public string URL { get; set; }
}
