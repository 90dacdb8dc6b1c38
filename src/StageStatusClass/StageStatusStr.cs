/*
 * Plain per-stage record of clear, unlock and scoring values; Mission stays null until assigned,
 * while EndTime starts empty.
 */
using System.Collections;
using UnityEngine;

namespace StageStatusClass
{
	public class StageStatusStr
	{
		public int StageID;

		public int Clear;

		public int OpenRank;

		public bool Open;

		public ArrayList Mission;

		public int RatioCoin;

		public int RatioEnt;

		public int HighScore;

		public int ClearPercent;

		public string EndTime = string.Empty;
	}
}
