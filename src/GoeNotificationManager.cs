/*
 * Records local notification requests by id in a static dictionary and writes each schedule and
 * cancel to the Unity log. Nothing reaches the device.
 */
using UnityEngine;
using System.Collections.Generic;

/*
* GoeNotificationManagerクラス
* ローカル通知. 端末の通知機能は使えないため、これは端末の代役 (stand-in) である:
* 予約と取り消しを記録してログに出すだけで、通知は表示しない.
*/
public static class GoeNotificationManager
{
    private static int nextId = 1;
    private static Dictionary<string, string> scheduled = new Dictionary<string, string>();

    /// <summary>
    /// seconds 秒後の通知を予約し、取り消し用のIDを返す.
    /// </summary>
    public static string SetLocalNotification(int seconds, string title, string message)
    {
        // Ids count up from 1 as strings: "1", "2", and so on.
        string id = (nextId++).ToString();
        scheduled[id] = title + ": " + message;
        Debug.Log("notification stand-in: " + id + " in " + seconds + "s " + scheduled[id]);
        return id;
    }

    public static void CancelLocalNotification(string id)
    {
        // A null, unknown or already cancelled id is skipped without a log line.
        if (id != null && scheduled.Remove(id))
        {
            Debug.Log("notification stand-in: cancel " + id);
        }
    }
}
