/*
 * Reads a public property by name and attaches or detaches event handlers by name, reporting
 * failed wiring as null or false rather than throwing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Synetors.Reports
{
	internal static class ReflectionHelper
	{
		internal static T GetProperty<T>(Object obj, string name)
		{
			var info = obj.GetType().GetProperty(name);
			// The property must exist, be public and hold a value castable to T.
			return (T)info.GetValue(obj, null);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to catch any exception and return null.")]
		internal static Delegate RegisterEventHandler(Object eventHost, String eventName, Object listenerObject, String methodName)
		{
			if (eventHost != null && listenerObject != null)
			{
				var e = eventHost.GetType().GetEvent(eventName);
				// Only non-public instance methods match, so a public handler method yields null.
				var m = listenerObject.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
				if (e != null && m != null)
				{
					try
					{
						// A method whose signature does not fit the event's handler type throws
						// here, and the method then returns null.
						var d = Delegate.CreateDelegate(e.EventHandlerType, listenerObject, m);
						e.AddEventHandler(eventHost, d);
						// Callers keep this delegate to pass to UnregisterEventHandler later.
						return d;
					}
					catch (Exception) { }
				}
			}

			//if we reached here all attempts to hookup the event Handlers failed
			return null;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to catch any exception and return null.")]
		internal static bool UnregisterEventHandler(Object eventHost, String eventName, Delegate d)
		{
			if (eventHost != null)
			{
				var e = eventHost.GetType().GetEvent(eventName);
				if (e != null)
				{
					try
					{
						// A true result only means the removal did not throw, not that d was
						// attached.
						e.RemoveEventHandler(eventHost, d);
						return true;
					}
					catch (Exception) { }
				}
			}

			//if we reached here the attempt to unregister the event Handler Failed
			return false;
		}
	}
}
