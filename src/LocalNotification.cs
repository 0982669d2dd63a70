/*
 * Wraps the native plugin's notification service so gameplay code can schedule and cancel one-shot
 * local notifications. Notification types are registered in the static constructor, which the
 * runtime runs before the first use of any member, so neither scheduling nor cancelling needs a
 * separate setup call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

internal static class LocalNotification {

    // Register at start
    static LocalNotification() {
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Alert | NotificationType.Sound);
    }
    
    // Only specific to ios
    public static bool SystemsNotificationsEnabled {
        // Returns a constant, so callers that check it always proceed as if notifications were
        // allowed.
        get { return true; }
    }

    // Schedule a local notification
    public static void SendNotification (System.TimeSpan _delay, string _title, string _message) {
		IDictionary _properties = new Dictionary<string, string>();
		_properties[ "data" ] = string.Empty;

		// iOS specific properties
		CrossPlatformNotification.iOSSpecificProperties _iOSProperties   = new CrossPlatformNotification.iOSSpecificProperties();
		_iOSProperties.HasAction	= true;
		// The title becomes the iOS alert action and the Android content title, while the message
		// becomes the alert body on both platforms.
		_iOSProperties.AlertAction	= _title;

		// Android specific properties
		CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle	= _title;
		_androidProperties.TickerText	= "ticker";
		_androidProperties.LargeIcon	= "SH_Android_Icon_NoteBig.png";

		CrossPlatformNotification _notification	= new CrossPlatformNotification();
		_notification.AlertBody                 = _message;
		// Fire time is the local current time plus the delay; for example, a 90-minute TimeSpan
		// fires 5400 seconds from now.
		_notification.FireDate					= System.DateTime.Now.AddSeconds(_delay.TotalSeconds);
		// NONE makes each notification fire once, so a repeated reminder needs a new call.
		_notification.RepeatInterval			= eNotificationRepeatInterval.NONE;
		_notification.UserInfo					= _properties;
		_notification.iOSProperties             = _iOSProperties;
		_notification.AndroidProperties         = _androidProperties;

		NPBinding.NotificationService.ScheduleLocalNotification(_notification);
	}

    // Cancel all scheduled notifications
    public static void CancelAllNotifications() {
        NPBinding.NotificationService.CancelAllLocalNotification();
    }
}
