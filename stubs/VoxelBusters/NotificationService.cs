// Stand-in for VoxelBusters Cross Platform Native Plugins: the notification service and NPBinding. Nothing is
// shown; scheduled notifications are recorded in ScheduledNotifications and logged.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class NotificationService : MonoBehaviour
    {
        // Test hook: the notifications scheduled and not cancelled, in order.
        public static readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

        private static int lastId;

        public void RegisterNotificationTypes(NotificationType notificationTypes)
        {
            Debug.Log("Notifications: registered types " + notificationTypes);
        }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            lastId++;
            ScheduledNotifications.Add(notification);
            Debug.Log("Notifications: scheduled #" + lastId + " for " + notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": " + notification.AlertBody);
            return lastId.ToString();
        }

        public void CancelAllLocalNotification()
        {
            ScheduledNotifications.Clear();
            Debug.Log("Notifications: cancelled all");
        }
    }

    public class NPBinding : MonoBehaviour
    {
        private static NotificationService notificationService;

        // One service, kept outside the scenes so scene loads leave it alone.
        public static NotificationService NotificationService
        {
            get
            {
                if (ReferenceEquals(notificationService, null))
                {
                    GameObject binding = Engine.CreatePrefab(() =>
                    {
                        GameObject go = new GameObject("NPBinding");
                        go.AddComponent<NotificationService>();
                        return go;
                    });
                    notificationService = binding.GetComponent<NotificationService>();
                }
                return notificationService;
            }
        }
    }
}
