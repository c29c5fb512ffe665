/*
 * Counts in PlayerPrefs how many times each tip has been shown, under the key identifier-item, and
 * says whether it may be shown again. A missing key reads as 0. WriteTipRecord adds one up to the
 * frequence limit, ClearTipRecord resets an existing key to 0, and IsDoable compares ReadTipRecord
 * against the limit.
 */
using System;
using UnityEngine;

//manual precess control
public class RookieManual
{
    //clue for process
    private string identifier = "-";

    //frequence for a tip to show
    private int frequence = 3;

    //engineered PlayerPrefs
    public RookieManual(string name, int times)
    {
        this.identifier = name;
        this.frequence = times;
    }

    //the value writen in PlayerPrefs is effective one times more
    public void WriteTipRecord(string itemDsp)
    {       
        // Example: identifier Guide and item Deal give the key Guide-Deal. With frequence 3,
        // successive writes store 1, 2 and 3, and then the value stays at 3.
        var key = string.Format("{0}-{1}", this.identifier, itemDsp);
        var valStr = PlayerPrefs.GetString(key, "-");
        int val = 0;

        // A stored value that is not an integer is logged and left unchanged.
        if (!valStr.Equals("-"))  //if not empty
        {
            bool readValue = int.TryParse(valStr, out val);
            if (!readValue)
            {
                Logger.Log("RookieManual Collapsed " + key + " Value");
                return;
            }
            Logger.Log("RookieManual before Update key = " + key + " Value" + val);
        }

        if (val < this.frequence)
        {
            val++;
            try
            {
                PlayerPrefs.SetString(key, val.ToString());
            }
            catch
            {				
                Logger.Log("RookieManual PlayerPrefs Failed");
            }
        }            
        
        Logger.Log("RookieManual after Update key = " + key + " Value" + val);
    }

    //reset the option   
	public void ClearTipRecord(string itemDsp)
    {
        var key = string.Format("{0}-{1}", this.identifier, itemDsp);
        var valStr = PlayerPrefs.GetString(key, "-");
        
        // Only an existing key is reset. A missing key is not created.
        if (!valStr.Equals("-"))
        {
            try
            {
            PlayerPrefs.SetString(key, "0");
            }
            catch
            {				
                Logger.Log("RookieManual PlayerPrefs Failed");
		    }
        }
    }

	public int ReadTipRecord(string itemDsp)
	{
		var key = string.Format("{0}-{1}", this.identifier, itemDsp);
		var valStr = PlayerPrefs.GetString(key, "-");

        int val = 0;

		if (!valStr.Equals("-"))
		{
			bool readValue = int.TryParse(valStr, out val);
			if (!readValue)
			{
				// -1 marks an unparsable value. Because -1 is below any frequence of 0 or more,
				// IsDoable then allows the tip.
				return -1;
			}	
		}
        else
        {
            val = 0;
        }
		return val;
	}

    //check if the tip should be shown
    public bool IsDoable(string item)
    {
        var val = ReadTipRecord(item);
        Logger.Log("RookieManual item:" + item + " times:" + val);
        // Example: with frequence 3, counts 0 to 2 allow the tip and 3 blocks it.
        if (val < this.frequence)
        {
            return true;
        }
        return false;
    }
}
