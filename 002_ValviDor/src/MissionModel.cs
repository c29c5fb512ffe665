/*
 * Holds one mission's data and records which fields have been filled. Each of the nine property
 * setters sets its own bit in a private mask, and isDataComplete is true only once all nine bits
 * (0x1FF) are set. The constructor writes the backing fields directly, so the defaults set no
 * bits. Changing Status raises NotityStatusChanged, which mission cards use to redraw; no other
 * setter raises anything.
 */
using System;
using UnityEngine;


/// <summary>
/// 任务模型类
/// </summary>

public class MissionModel
{
	//创建对象，用于依据数据流自动Update数据
	public MissionModel()
	{
		id                = 0;
		type              = 0;
		name              = "Unknown";
		rewardItem        = AwardType.None;
		rewardAmount      = 0;
		description       = "-";
		currentProgress   = 0;
		totalProgress     = 0;
		status            = TaskLinkStatus.Received;
		Complete          = 0;
	}

	//自定义的完整性标记位
	private uint Complete;

	// 每一个字段数值更替都会上位，意味着一次完整的数据模式包含了全部的数据
	private int id;
	private int type;
	private string name;
	private AwardType rewardItem;
	private int rewardAmount;
	private string description;
	private int currentProgress;
	private int totalProgress;
	private TaskLinkStatus status;

	public int ID
	{
		get
		{
			return id;
		}

		set
		{
			id = value;
			Complete |= (1 << 0);//占位1
		}
	}

	public int Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
			Complete |= (1 << 1);
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
			Complete |= (1 << 2);
			// The Name and Description setters log the value, with a separate message for null or
			// empty.
			DebugOutput(name);
		}
	}

	public AwardType RewardItem
	{
		get
		{
			return rewardItem;
		}
		set
		{
			rewardItem = value;
			Complete |= (1 << 3);
		}
	}

	public int RewardAmount
	{
		get
		{
			return rewardAmount;
		}
		set
		{
			rewardAmount = value;
			Complete |= (1 << 4);
		}
	}

	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
			Complete |= (1 << 5);
			DebugOutput(description);
		}
	}

	public int CurrentProgress
	{
		get
		{
			return currentProgress;
		}
		set
		{
			currentProgress = value;
			Complete |= (1 << 6);
		}
	}

	public int TotalProgress
	{
		get
		{
			return totalProgress;
		}
		set
		{
			totalProgress = value;
			Complete |= (1 << 7);
		}
	}

	public TaskLinkStatus Status
	{
		get
		{
			return status;
		}

		set
		{
			// Every assignment sets bit 8, so a model that stays Received counts as complete;
			// only a change raises NotityStatusChanged.
			Complete |= (1 << 8);
			if( status != value )
			{
				status = value;

				UpdateStatus();
			}
		}
	}

	public delegate void NotityStatusChangedDelegate();
	public event NotityStatusChangedDelegate NotityStatusChanged;

	private void UpdateStatus()
	{
		if( NotityStatusChanged != null )
		{
			NotityStatusChanged();
		}
	}

	//检查数据完整性
	public bool isDataComplete()
	{
		Logger.Log("MissionModel Complete = " + Complete);

		// Bits 0 to 8 give 0x1FF. e.g. a model whose config entry had no title never sets bit 2
		// and reads 0x1FB, so ShowView drops it.
		return Complete == 0x1FF;
	}

	private void DebugOutput( string obj )
	{
		if( string.IsNullOrEmpty( obj ) )
		{
			Logger.Log("MissionModel It is irrational, but it did happen!");
		}
		else
		{
			Logger.Log("MissionModel Object Content = " + obj);
		}
	}
}
