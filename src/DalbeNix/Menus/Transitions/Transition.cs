/*
 * Abstract ScriptableObject base for menu transitions; subclasses implement Play on a Menu, whose
 * callback defaults to null, plus SetToFrom and SetToTo.
 */
using System;
using UnityEngine;

namespace DalbeNix.Menus.Transitions
{
	public abstract class Transition : ScriptableObject
	{
		public abstract void Play(Menu menu, Action callback = null);

		public abstract void SetToFrom(Menu menu);

		public abstract void SetToTo(Menu menu);
	}
}
