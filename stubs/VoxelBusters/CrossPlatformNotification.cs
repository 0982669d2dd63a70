// Stand-in for VoxelBusters Cross Platform Native Plugins: the local notification description.
using System;
using System.Collections;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    public enum eNotificationRepeatInterval
    {
        /// <summary>
        /// Only NONE here; the plugin also defines longer repeat intervals.
        /// </summary>
        NONE = 0,
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }

        public DateTime FireDate { get; set; }

        public eNotificationRepeatInterval RepeatInterval { get; set; }

        public IDictionary UserInfo { get; set; }

        public iOSSpecificProperties iOSProperties { get; set; }

        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }

            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }

            public string TickerText { get; set; }

            public string LargeIcon { get; set; }
        }
    }
}
