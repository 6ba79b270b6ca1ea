/*
 * Carries a push message's title and text to OnNotification subscribers.
 */
using System;

namespace Evlelor.Core.Android.Service
{
	public class NotificationEventArgs : EventArgs
	{
		public NotificationEventArgs () {}

		public string ContentTitle { get; set; }

		public string ContentText { get; set; }
	}
}
