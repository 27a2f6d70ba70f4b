/*
 * Typed publish and subscribe: each event class derives from EventHelper of itself, and the
 * dispatcher keeps a list of handles per event type. Subscribe returns the handle that Unsubscribe
 * needs, and subscribing the same handler twice gives two separate handles.
 */
using System;
using System.Collections.Generic;

namespace Cydalor.Core.Event {

	public class EventHelper<T> where T : EventHelper<T> {
	}

	public class EventHandle<T> {

		internal Action<T> handler;

		internal EventHandle(Action<T> handler) {
			this.handler = handler;
		}
	}

	public class EventDispatcher {

		private Dictionary<Type, List<object>> subscribers = new Dictionary<Type, List<object>>();

		public EventHandle<T> Subscribe<T>(Action<T> handler) where T : EventHelper<T> {
			EventHandle<T> handle = new EventHandle<T>(handler);
			Subscribers(typeof(T)).Add(handle);
			return handle;
		}

		public void Unsubscribe<T>(EventHandle<T> handle) where T : EventHelper<T> {
			Subscribers(typeof(T)).Remove(handle);
		}

		/// <summary>
		/// Sent to the subscribers at the time of the call.
		/// </summary>
		public void DispatchEvent<T>(T evt) where T : EventHelper<T> {
			// Walking a copy lets handlers subscribe or unsubscribe during dispatch; those changes
			// apply from the next dispatch.
			foreach (EventHandle<T> handle in Subscribers(typeof(T)).ToArray()) {
				handle.handler(evt);
			}
		}

		private List<object> Subscribers(Type type) {
			List<object> list;
			if (!subscribers.TryGetValue(type, out list)) {
				list = subscribers[type] = new List<object>();
			}
			return list;
		}
	}
}
