/*
 * Links a view model event to a method on a UI component by reflection. ViewModelEventBinding
 * resolves both end points from its two string fields and hands them to an EventWatcher, which
 * subscribes a delegate in Connect and removes it in Dispose. Reconnecting disposes the previous
 * watcher first, so only the newest handler stays attached.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace UnityWeld.Binding
{
	[HelpURL("https://github.com/Real-Serious-Games/Unity-Weld")]
	public class ViewModelEventBinding : AbstractMemberBinding
	{
		public string viewModelEventName;
		public string uiMethodName;

		private EventWatcher eventWatcher;

		public override void Connect()
		{
			string viewModelEventName;
			object viewModelInstance;
			// These locals shadow the serialized fields of the same name and hold the parsed
			// results.
			ParseViewModelEndPointReference(this.viewModelEventName, out viewModelEventName, out viewModelInstance);
			
			string uiMethodName;
			Component component;
			ParseViewEndPointReference(this.uiMethodName, out uiMethodName, out component);

			if (eventWatcher != null)
				eventWatcher.Dispose();

			eventWatcher = new EventWatcher(component, viewModelInstance, viewModelEventName, uiMethodName);
			eventWatcher.Connect();
		}

		public override void Disconnect()
		{
			if (eventWatcher != null)
			{
				eventWatcher.Dispose();
				eventWatcher = null;
			}
		}
	}
	
	public class EventWatcher
	{
		private readonly object listener;
		private readonly object speaker;
		private readonly string eventName;
		private readonly string eventHandler;
		private Delegate handler;
		private EventInfo eventInfo;

		public EventWatcher(object listener, object speaker, string eventName, string eventHandler)
		{
			this.listener = listener;
			this.speaker = speaker;
			this.eventName = eventName;
			this.eventHandler = eventHandler;
		}

		public bool Connect()
		{
			eventInfo = speaker.GetType().GetEvent(this.eventName);
			MethodInfo methodInfo = listener.GetType().GetMethod(eventHandler);
			// Nothing is subscribed and false is returned when the event or the named method is
			// missing; the delegate is built from the method name, so that method must fit the
			// event's handler type.
			Type handlerType = eventInfo != null ? eventInfo.EventHandlerType : null;

			if (eventInfo != null && methodInfo != null && handlerType != null)
			{
				handler = Delegate.CreateDelegate(handlerType, listener, eventHandler);
				eventInfo.AddEventHandler(speaker, handler);
				return true;
			}

			return false;
		}

		public void Dispose()
		{
			// Does nothing when Connect never succeeded, because handler is then still null.
			if (eventInfo != null && handler != null)
			{
				eventInfo.RemoveEventHandler(speaker, handler);
			}
		}
	}
}
