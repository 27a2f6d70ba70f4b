/*
 * Each menu keeps a visibility flag that Show and Hide set and log. UIManager finds menus in its
 * list by type, and the splash manager steps through its screens. Both publish the instance that
 * last ran Awake as Main.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.UI {

	public class Menu : CoreBehaviour {

		public bool isVisible;

		public bool IsVisible() {
			return isVisible;
		}

		public virtual void Show(object param) {
			isVisible = true;
			Debug.Log("[UI] " + GetType().Name + " shown");
		}

		public virtual void Hide() {
			isVisible = false;
			Debug.Log("[UI] " + GetType().Name + " hidden");
		}
	}

	public class UIManager : CoreBehaviour {

		public static UIManager Main;

		public List<Menu> menus = new List<Menu>();

		protected override void Awake() {
			base.Awake();
			Main = this;
		}

		public void ShowMenu<T>(Action onShown = null, object param = null) where T : Menu {
			GetMenu<T>().Show(param);
			if (onShown != null) {
				onShown();
			}
		}

		public void HideMenu<T>() where T : Menu {
			GetMenu<T>().Hide();
		}

		public T GetMenu<T>() where T : Menu {
			// Returns the first menu in list order that is a T or a subclass of it, or null when
			// there is none.
			foreach (Menu menu in menus) {
				if (menu is T) {
					return (T)menu;
				}
			}
			return null;
		}
	}

	public class SplashScreenManager : CoreBehaviour {

		public static SplashScreenManager Main;

		public List<GameObject> splashScreens = new List<GameObject>();
		public float splashSeconds = 2;

		protected override void Awake() {
			base.Awake();
			Main = this;
		}

		public IEnumerator RunSplashScreens() {
			// Each screen is shown for splashSeconds, 2 by default, and then hidden before the
			// next one; the coroutine ends after the last.
			foreach (GameObject splash in splashScreens) {
				splash.SetActive(true);
				Debug.Log("[Splash] " + splash.name);
				yield return new WaitForSeconds(splashSeconds);
				splash.SetActive(false);
			}
		}

		public void StopAll() {
			foreach (GameObject splash in splashScreens) {
				splash.SetActive(false);
			}
		}
	}
}
