// Stand-in for the LocalNotification plugin (Android local notifications): nothing is scheduled or shown; the calls return.
using UnityEngine;

public class LocalNotification
{
	public enum NotificationExecuteMode { Inexact = 0, Exact = 1, ExactAndAllowWhileIdle = 2 }

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact) { }

	public static void CancelNotification(int id) { }
}
