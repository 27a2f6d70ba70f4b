/*
 * Holds the shared state that every CoreBehaviour reaches through GetContext: one event dispatcher
 * and services stored by type, in a single Context made on first use. Service subclasses register
 * under their own type in Awake. InitReports turns a known number of provider reports into one
 * done or failed call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.Event;

namespace Cydalor.Core {

	public class Context {

		private EventDispatcher eventDispatcher = new EventDispatcher();
		private Dictionary<Type, object> services = new Dictionary<Type, object>();

		public EventDispatcher GetEventDispatcher() {
			return eventDispatcher;
		}

		public void RegisterService<T>(T service) {
			// Keyed by exactly T; registering the same type again replaces the earlier service.
			services[typeof(T)] = service;
		}

		public T GetService<T>() where T : class {
			object service;
			return services.TryGetValue(typeof(T), out service) ? (T)service : null;
		}
	}

	public class CoreBehaviour : MonoBehaviour {

		protected virtual void Awake() {
		}

		protected virtual void Start() {
		}

		protected virtual void OnEnable() {
		}

		protected virtual void OnDisable() {
		}

		public Context GetContext() {
			return Singleton<Context>.Instance;
		}
	}

	/// <summary>
	/// Counts the providers' init reports: done once all have reported and at least one succeeded.
	/// </summary>
	internal static class InitReports {

		public static Action<bool> Count(int providers, Action onDone, Action onFailed) {
			// pending counts down by one per report. With two providers, a failure and then a
			// success reach zero and call onDone. With zero providers, onFailed runs at once.
			int pending = providers;
			bool anySucceeded = false;
			if (pending == 0) {
				onFailed();
			}
			return (success) => {
				anySucceeded |= success;
				if (--pending == 0) {
					if (anySucceeded) onDone(); else onFailed();
				}
			};
		}
	}

	/// <summary>
	/// Registers itself in the context on Awake.
	/// </summary>
	public class Service<T> : CoreBehaviour where T : Service<T> {

		protected override void Awake() {
			base.Awake();
			GetContext().RegisterService<T>((T)this);
		}
	}
}
