/*
 * Finger event kinds, each holding a multicast listener list; only code in this assembly can raise
 * them. A listener added twice is called twice until it is removed twice.
 */
using System;

namespace DalbeNix.TouchInput
{
	public abstract class FingerEvent
	{
		private Action<FingerTouch> listeners;

		public void Register(Action<FingerTouch> _listener) => listeners += _listener;

		public void Unregister(Action<FingerTouch> _listener) => listeners -= _listener;

		internal void Raise(FingerTouch _fingerTouch) => listeners?.Invoke(_fingerTouch);
	}

	public class FingerDown : FingerEvent { }

	public class FingerHeld : FingerEvent { }

	public class FingerUp : FingerEvent { }

	public class FingerTap : FingerEvent { }
}
