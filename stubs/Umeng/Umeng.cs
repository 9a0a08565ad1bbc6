// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): it records each call the game makes and sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
	/// <summary>
	/// What the game asked of the SDK, one line a call ("onPause", "GA.Buy(ZM_GP_1,1,60)"...),
	/// for the host and the tests to read. Each call is also written with Debug.Log.
	/// </summary>
	public static class CallLog
	{
		public static readonly List<string> Lines = new List<string>();

		internal static void Record(string line)
		{
			Lines.Add(line);
			Debug.Log("Umeng: " + line);
		}
	}

	public class Analytics
	{
		private static string m_app_key = string.Empty;
		private static string m_channel_id = string.Empty;

		public static string AppKey { get { return m_app_key; } }
		public static string ChannelId { get { return m_channel_id; } }

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			m_app_key = appKey;
			m_channel_id = channelId;
			CallLog.Record("StartWithAppKeyAndChannelId(" + appKey + "," + channelId + ")");
		}

		public static void SetLogEnabled(bool value)
		{
			CallLog.Record("SetLogEnabled(" + value + ")");
		}

		public static void onResume(string appKey, string channelId)
		{
			CallLog.Record("onResume(" + appKey + "," + channelId + ")");
		}

		public static void onPause()
		{
			CallLog.Record("onPause");
		}

		public static void onKillProcess()
		{
			CallLog.Record("onKillProcess");
		}
	}

	public class GA
	{
		public enum PaySource
		{
			移动,
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			CallLog.Record("GA.Pay(" + cash + "," + source + "," + item + "," + amount + "," + price + ")");
		}

		public static void Buy(string item, int amount, double price)
		{
			CallLog.Record("GA.Buy(" + item + "," + amount + "," + price + ")");
		}
	}
}
