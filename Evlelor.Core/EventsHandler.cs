using System;
using Evlelor;
using Evlelor.Core;

namespace Evlelor.Core
{
	/// <summary>
	/// All events are static, so handlers stay attached for the life of the process unless they
	/// unsubscribe.
	/// </summary>
	public class EventsHandler
	{
		#region EventsHandler object member override:
		
		/// <summary>
		/// Event for notifications about data update finish.
		/// </summary>
		public static event EventHandler<DataUpdateFinishedEvent> OnDataUpdateFinished;
		
		/// <summary>
		/// Event for notifications about data update start.
		/// </summary>
		public static event EventHandler<DataUpdateStartedEvent> OnDataUpdateStarted;
		
		/// <summary>
		/// Event for notifications about data not update.
		/// </summary>
		public static event EventHandler<DataUpdateFinishedEvent> OnDataNotUpdate;
		
		/// <summary>
		/// Event for notifications about DB restore finish.
		/// </summary>
		public static event EventHandler<DBRestoreFinishedEvent> OnDBRestoreFinished;
		
		/// <summary>
		/// Event for notifications about DB restore start.
		/// </summary>
		public static event EventHandler<DBRestoreStartedEvent> OnDBRestoreStarted;

		/// <summary>
		/// The on registration complete event.
		/// </summary>
		public  static event EventHandler<RegistrationCompleteEvent> OnRegistrationComplete;

		/// <summary>
		/// The on rise message event.
		/// </summary>
		public  static event EventHandler<RiseMessageEvent> OnRiseMessage;
		
		/// <summary>
		/// Event for notifications about device location update.
		/// </summary>
		public  static event EventHandler<LocationUpdatedEvent> OnLocationUpdated;
		
		
		#endregion
		
		#region EventsHandler object member:
		
		/// <summary>
		/// Reaches OnDataUpdateStarted event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnDataUpdateStarted(object sender)
		{
			// The null check is needed because raising an event that has no subscribers throws
			// NullReferenceException. Handlers run synchronously on the caller's thread, and an
			// exception in one of them stops the rest and reaches the caller.
			if (OnDataUpdateStarted != null)
			{
				OnDataUpdateStarted(sender, new DataUpdateStartedEvent());
			}
		}
		
		/// <summary>
		/// Reaches OnDataUpdateFinished event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnDataUpdateFinished(object sender)
		{
			// ActionController's static constructor subscribes here, so its usage count refresh
			// runs inside this call.
			if (OnDataUpdateFinished != null)
			{
				OnDataUpdateFinished(sender, new DataUpdateFinishedEvent());
			}
		}
		
		/// <summary>
		/// Reaches OnDataNotUpdated event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnDataNotUpdated(object sender)
		{
			// This uses the same argument type as OnDataUpdateFinished, so handlers can only tell
			// the two apart by which event they are attached to.
			if (OnDataNotUpdate != null)
			{
				OnDataNotUpdate(sender, new DataUpdateFinishedEvent());
			}
		}

		
		/// <summary>
		/// Reaches OnDBRestoreStarted event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnDBRestoreStarted(object sender)
		{
			if (OnDBRestoreStarted != null)
			{
				OnDBRestoreStarted(sender, new DBRestoreStartedEvent());
			}
		}
		
		/// <summary>
		/// Reaches OnDBRestoreFinished event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnDBRestoreFinished(object sender)
		{
			if (OnDBRestoreFinished != null)
			{
				OnDBRestoreFinished(sender, new DBRestoreFinishedEvent());
			}
		}

		/// <summary>
		/// Reaches OnRegistrationComplete event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnRegistrationComplete(object sender)
		{
			if (OnRegistrationComplete != null)
			{
				OnRegistrationComplete(sender, new RegistrationCompleteEvent());
			}
		}

		/// <summary>
		/// Reaches OnRiseMessage event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnRiseMessage(object sender, string title, string message)
		{
			if (OnRiseMessage != null)
			{
				OnRiseMessage(sender, new RiseMessageEvent(title, message));
			}
		}
		
		/// <summary>
		/// Reaches OnLocationUpdated event
		/// </summary>
		/// <param name="sender">
		/// The object that reaches this event
		/// </param>
		public static void ReachedOnLocationUpdated(object sender)
		{
			if (OnLocationUpdated != null)
			{
				OnLocationUpdated(sender, new LocationUpdatedEvent());
			}
		}
		#endregion
	}
	
	
	#region Events
	
	/// <summary>
	/// Generalized event class for EventsHandler events
	/// </summary>
	public class DataUpdateFinishedEvent : EventArgs
	{
		#region DataUpdateFinishedEvent object member:
		public DataUpdateFinishedEvent()	: base()
		{
			
		}
		#endregion
	}

	public class DataUpdateStartedEvent : EventArgs
	{
		public DataUpdateStartedEvent() : base()
		{
			
		}
	}

	public class DBRestoreFinishedEvent : EventArgs
	{

		public DBRestoreFinishedEvent() : base()
		{
		
		}
		
	}
	public class DBRestoreStartedEvent : EventArgs
	{
		public DBRestoreStartedEvent() : base()
		{
		
		}
	} 

	/// <summary>
	/// Describes RegistrationComplete event
	/// </summary>
	public class RegistrationCompleteEvent : EventArgs
	{
		#region RegistrationCompleteEvent object member:
		public RegistrationCompleteEvent()	: base()
		{
			
		}
		#endregion
	}

	/// <summary>
	/// Describes RiseMessage event
	/// </summary>
	public class RiseMessageEvent : EventArgs
	{
		#region RiseMessageEvent object member:
		/// <summary>
		/// Title and Message have getters only, so the values cannot change after construction.
		/// </summary>
		public RiseMessageEvent(string title, string message) : base()
		{
			this.title = title;
			this.message = message;
		}
		
		private string message;
		public string Message {get {return message;}}
		private string title;
		public string Title {get {return title;}}
		#endregion
		}
	
	/// <summary>
	/// Generalized event class for LocationUpdated event
	/// </summary>
	public class LocationUpdatedEvent : EventArgs
	{
		#region LocationUpdatedEvent object member:
		public LocationUpdatedEvent()	: base()
		{
			
		}
		#endregion
	}
	#endregion // Events
}
