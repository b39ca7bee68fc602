/*
 * Describes one customisable item and decides whether its unlock condition is met right now: a
 * distance threshold, a calendar window or a special flag. CanUnlock is virtual, and
 * GetDateRequirementString supplies the label that the locked button shows.
 */
using UnityEngine;
using System;

[Serializable]
public class CustomisationAsset
{
	public string assetName;

	public Sprite thumbnail;

	public bool hideIfLocked;

	public UnlockCondition unlockCondition;
	public int distance;
	public Themes dateOrSpecial;

	[NonSerialized]
	public LockState lockState;

	public virtual bool CanUnlock()
	{
		DateTime now;

		switch(unlockCondition)
		{
			case UnlockCondition.Distance:
				// Total distance is scaled by a tenth and floored before the comparison; for
				// example, a TotalDistance of 1234 gives 123, which meets a distance of 120.
				return Mathf.Floor(SinglePlayerStatsManager.TotalDistance*0.1f) >= distance;

			case UnlockCondition.Date:
				now = DateTime.Now.Date;
				if(dateOrSpecial == Themes.Xmas)
				{
					// Each date window spans the target day and one day on either side, through
					// the absolute day difference.
					return now.Month==12 && Mathf.Abs(now.Day-24) <= 1;
				}
				else if(dateOrSpecial == Themes.Xmas2015)
				{
					return (now.Month==11 && now.Day >= 29) || (now.Month==12) || (now.Month==1 && now.Day <= 2);
				}
				else if(dateOrSpecial == Themes.AusDay)
				{
					return now.Month==1 && Mathf.Abs(now.Day-26) <= 1;
				}
				else if(dateOrSpecial == Themes.ChineseNY)
				{
					return now.Month==2 && Mathf.Abs(now.Day-19) <= 1;
				}
				break;

			case UnlockCondition.Special:
				if(dateOrSpecial == Themes.Humble)
					return Settings.HumbleBundle;
				else if(dateOrSpecial == Themes.Steam)
					return false;
				break;
		}

		return false;
	}

	public string GetDateRequirementString()
	{
		switch(dateOrSpecial)
		{
			case Themes.Xmas:
				return "Christmas (classic)";
			case Themes.Xmas2015:
				return "Christmas";
			case Themes.AusDay:
				return "Australia Day";
			case Themes.ChineseNY:
				return "Chinese New Year";
			default:
				return "Holiday";
		}
	}
}
