// Stand-in for the Prime31 Etcetera plug-in for Android (EtceteraAndroid: review prompt, local notifications).
// A plain stand-in for a device feature: it logs what is asked and keeps scheduled notifications by id; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title, subtitle, tickerText;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        /// <summary>Notifications scheduled and not cancelled, by the id scheduleNotification returned.</summary>
        public static readonly Dictionary<int, AndroidNotificationConfiguration> ScheduledNotifications = new();
        static int nextId = 1;

        public static void askForReviewNow(string title, string message, bool isAmazonAppStore = false) =>
            Debug.Log("EtceteraAndroid: ask for review \"" + title + "\": " + message + (isAmazonAppStore ? " (Amazon)" : ""));

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = nextId++;
            ScheduledNotifications[id] = config;
            Debug.Log("EtceteraAndroid: schedule notification " + id + " in " + config.secondsFromNow + " s: " + config.title + " - " + config.subtitle);
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            bool had = ScheduledNotifications.Remove(notificationId);
            Debug.Log("EtceteraAndroid: cancel notification " + notificationId + (had ? "" : " (none scheduled)"));
        }
    }
}
