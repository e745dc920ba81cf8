/*
 * A UI element, laid out through self, edits one field, named by field, on a target MonoBehaviour.
 * Watch saves the current rect layout and applies the manager's layout settings, and UnWatch
 * restores what Watch saved, so Watch must run first. Edit stores a value, passes it to Write
 * unless linked, then raises onEdit. Update runs Tick each frame only while Valid holds.
 */
namespace DalbeNix.Orion
{
	using System;
	using System.Reflection;
	using UnityEngine;
	using TMPro;
	using DalbeNix.Core.CSharp;

	public class Agent : MonoBehaviour
	{
		[Header("Ref")]
		public RectTransform self;
		public TMP_Text noon;
		
		[Header("Local")]
		public Minion manager;
		public MonoBehaviour target = null;
		public bool linked;
		public string field;

		public object value;
		public Action onEdit;

		private Vector2 pOffsetMin;
		private Vector2 pOffsetMax;
		private Vector2 pAnchorMin;
		private Vector2 pAnchorMax;
		private Vector2 pPivot;
		private Vector2 pSize;
		
		// Events
		
		public virtual void Load() {}
		
		public virtual void Settings(Settings _settings) {}
		
		public virtual void Watch()
		{
			// Zeroing comes before the save, so UnWatch restores offsets that already reflect a
			// zero anchored position.
			self.anchoredPosition = Vector2.zero;

			pOffsetMin =            self.offsetMin;
			pOffsetMax =            self.offsetMax;
			pAnchorMin =            self.anchorMin;
			pAnchorMax =            self.anchorMax;
			pPivot =                self.pivot;
			
			self.sizeDelta = manager.settings.sizeDelta;
			self.anchorMin = manager.settings.anchorMin;
			self.anchorMax = manager.settings.anchorMax;
			self.pivot     = manager.settings.pivot;
		}

		public virtual void UnWatch()
		{
			self.offsetMin = pOffsetMin;
			self.offsetMax = pOffsetMax;
			self.anchorMin = pAnchorMin;
			self.anchorMax = pAnchorMax;
			self.pivot =     pPivot;
		}
		
		public virtual void Write(object v) {}
		
		public virtual void Edit(object v)
		{
			value = v;

			if (!linked) Write(value);
			
			onEdit?.Invoke();
		}
		
		/// <summary>
		/// Returns null when the target's runtime type has no instance field with that name.
		/// </summary>
		public FieldInfo Field() => target.GetType().GetField(field, BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);
		
		public bool Valid() => !(manager.target == null || target == null || field == null);
		
		public virtual object Value() => null;
		
		public void Update()
		{
			if (!Valid()) return;
			
			Tick();
		}
		
		public virtual void Tick() {}
	}
}
