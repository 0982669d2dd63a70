/*
 * Schedules local reminders for the free gift. Any pending notifications are cancelled first.
 * Then, only if both this game flag and the system setting allow it, three messages are queued: at
 * the gift's ready time, one day later and three days later.
 */
using System;
using UnityEngine;

public static class GameNotifications
{
    public static bool AllowNotifications = true;

    private const string title = "Party Dash";

    public static void CreateNotifications()
    {
        ClearNotifications();

        if (AllowNotifications && LocalNotification.SystemsNotificationsEnabled)
        {
            // The time left is the current tier's wait minus the time elapsed since the last gift.
            // For example, a 4 hour wait with the last gift taken 1 hour ago leaves 3 hours. A
            // gift that is already ready, or due within a minute, gives no notifications.
            TimeSpan spanTIllFreeGift = GiftSpawner.HoursTillFreeGift[GiftSpawner.Instance.FreeGiftWaitTier] - (DateTime.UtcNow - GiftSpawner.Instance.TimeSinceLastFreeGift);
            if (spanTIllFreeGift.TotalMinutes > 1)
            {
                LocalNotification.SendNotification(spanTIllFreeGift, title, "Free Gift ready! Come and get it!");
                LocalNotification.SendNotification(spanTIllFreeGift.Add(new TimeSpan(1, 0, 0, 0)), title, "Hey! Your Free Gift is waiting!");
                LocalNotification.SendNotification(spanTIllFreeGift.Add(new TimeSpan(3, 0, 0, 0)), title, "Want some coins? Come open your Free Gift now!");
            }
        }
    }

    public static void ClearNotifications()
    {
        LocalNotification.CancelAllNotifications();
    }
}
