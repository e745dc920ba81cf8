/*
 * Turns raw touches and mouse input into finger events. Update follows each finger by id from
 * press to release and raises down, held, up and tap to listeners registered through GetEvent. The
 * very early execution order makes events fire before default scripts update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.TouchInput
{
	/// <summary>
	/// Reads the touches (or the mouse when there are none) each frame and raises finger down,
	/// held, up and tap events; also ticks the pinch and mobile-input gestures. Created on first use
	/// unless the scene holds one.
	/// </summary>
	[DefaultExecutionOrder(-2000)]
	public class TouchInputManager : MonoBehaviour
	{
		/// <summary>
		/// A tap needs release within 0.3 s and 20 screen pixels of the start; 0.2 s and 15 px is a
		/// tap, while 0.4 s gives only an up.
		/// </summary>
		private const float tapMaxDuration = 0.3f;

		private const float tapMaxDistance = 20f;

		private static TouchInputManager instance;

		private readonly Dictionary<Type, FingerEvent> events = new Dictionary<Type, FingerEvent>();

		/// <summary>
		/// Fingers still down, keyed by fingerId; the mouse uses -1.
		/// </summary>
		private readonly Dictionary<int, FingerTouch> fingers = new Dictionary<int, FingerTouch>();

		private static TouchInputManager Instance
		{
			get
			{
				if (instance == null)
					instance = new GameObject(nameof(TouchInputManager)).AddComponent<TouchInputManager>();
				return instance;
			}
		}

		private void Awake()
		{
			// A manager placed in the scene claims the slot on Awake.
			instance = this;
		}

		public static T GetEvent<T>() where T : FingerEvent, new()
		{
			if (!Instance.events.TryGetValue(typeof(T), out FingerEvent l_event))
				Instance.events[typeof(T)] = l_event = new T();
			return (T)l_event;
		}

		public static void UnregisterEvent(Action<FingerTouch> _listener)
		{
			// Returns without creating a manager, so unregistering during teardown spawns nothing;
			// the listener is removed from every event kind.
			if (instance == null) return;
			foreach (FingerEvent l_event in instance.events.Values)
				l_event.Unregister(_listener);
		}

		private void Update()
		{
			if (Input.touchCount > 0)
			{
				foreach (Touch l_touch in Input.touches)
					Track(l_touch.fingerId, l_touch.position, l_touch.phase == TouchPhase.Began, l_touch.phase == TouchPhase.Ended || l_touch.phase == TouchPhase.Canceled);
			}
			else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
			{
				// The mouse is read only when there are no touches; GetMouseButtonUp lets the
				// release frame through, since GetMouseButton is already false then.
				Track(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
			}

			PinchDetector.CalculatePinch();
			MobileInputs.MobileInputs.Tick();
		}

		private void Track(int _id, Vector2 _position, bool _began, bool _ended)
		{
			if (_began)
			{
				fingers[_id] = new FingerTouch { Id = _id, Position = _position, StartPosition = _position, StartTime = Time.time };
				Raise<FingerDown>(fingers[_id]);
				return;
			}

			// An id seen without a began phase is ignored.
			if (!fingers.TryGetValue(_id, out FingerTouch l_finger)) return;

			l_finger.Position = _position;
			if (!_ended)
			{
				Raise<FingerHeld>(l_finger);
				return;
			}

			fingers.Remove(_id);
			Raise<FingerUp>(l_finger);
			// Tap is raised after FingerUp and is measured from the release position.
			if (Time.time - l_finger.StartTime <= tapMaxDuration && (_position - l_finger.StartPosition).magnitude <= tapMaxDistance)
				Raise<FingerTap>(l_finger);
		}

		private void Raise<T>(FingerTouch _fingerTouch) where T : FingerEvent
		{
			if (events.TryGetValue(typeof(T), out FingerEvent l_event))
				l_event.Raise(_fingerTouch);
		}
	}
}
