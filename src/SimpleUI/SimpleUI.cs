/*
 * Keeps one instance per view type under a single canvas, created on first use from a Resources
 * prefab at UI/ plus the type name. Preload creates views and Get looks them up. Show, Hide,
 * Destroy, CloseAll and the sibling checks act only on registered views. Show moves a view to the
 * last sibling so it draws above its siblings, then raises OnSetAsLastSibling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SimpleUI
{
	public class SimpleUI : SingletonMonoBehaviour<SimpleUI>
	{
		[SerializeField]
		private Canvas _canvas;

		private Dictionary<Type, Component> _views = new Dictionary<Type, Component>();

		public event Action<Type> OnSetAsLastSibling = (a) => { };

		public T GetOrCreate<T>() where T : Component
		{
			Preload<T>();
			return Get<T>();
		}

		public T Get<T>() where T : Component
		{
			if (_views.ContainsKey(typeof(T)))
				return _views[typeof(T)] as T;
			else
				return null;
		}

		public Canvas GetCanvas()
		{
			return _canvas;
		}

		public void Preload<T>() where T : Component
		{
			if (_views.ContainsKey(typeof(T)))
			{
				// An entry whose object was destroyed elsewhere compares equal to null under
				// Unity's object equality, so it is dropped and the view is created again.
				if (_views[typeof(T)] != null)
				{
					return;
				}
				else
				{
					_views.Remove(typeof(T));
				}
			}

			var prefab = Resources.Load("UI/" + typeof(T).Name);
			if (prefab == null)
			{
				throw new Exception("try to load null UI/" + typeof(T).Name);
			}

			var uiObject = Instantiate(prefab, _canvas.transform, false) as GameObject;
			if (uiObject == null)
			{
				throw new Exception("try to instaniate null UI/" + typeof(T).Name);
			}

			// New views start inactive; only Show activates them.
			uiObject.SetActive(false);
			// Stores whatever GetComponent returns, so the prefab's root must carry T for Get and
			// Show to work.
			_views.Add(typeof(T), uiObject.GetComponent<T>());
		}

		public void Show<T>() where T : Component
		{
			Preload<T>();
			var view = Get<T>();
			view.transform.SetAsLastSibling();
			view.gameObject.SetActive(true);
			OnSetAsLastSibling(typeof(T));
		}

		public void Hide<T>() where T : Component
		{
			var view = Get<T>();
			if (view != null)
			{
				view.gameObject.SetActive(false);
			}
		}

		public void Destroy<T>() where T : Component
		{
			var view = Get<T>();
			if (view != null)
			{
				// Resolves to UnityEngine.Object.Destroy, which removes the object at the end of
				// the frame. The entry is removed at once, so a later Preload makes a fresh copy.
				Destroy(view.gameObject);
				_views.Remove(typeof(T));
			}
		}

		public void CloseAll()
		{
			foreach (var v in _views)
			{
				v.Value.gameObject.SetActive(false);
			}
		}

		public bool IsLastActiveSibling<T>() where T : Component
		{
			if (!_views.ContainsKey(typeof(T)))
			{
				return false;
			}

			var view = _views[typeof(T)] as T;

			if (!view.gameObject.activeInHierarchy)
			{
				return false;
			}

			// Only registered views are compared: with active views at sibling indices 2 and 5,
			// the one at 2 is not last.
			int index = view.transform.GetSiblingIndex();
			foreach (var v in _views)
			{
				if (v.Value.gameObject.activeInHierarchy
					&& v.Value.transform.GetSiblingIndex() > index)
				{
					return false;
				}
			}

			return true;
		}

		public bool IsActiveAny()
		{
			foreach (var v in _views)
			{
				if (v.Value.gameObject.activeInHierarchy)
					return true;
			}
			return false;
		}
	}
}
