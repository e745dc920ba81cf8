/*
 * Keeps a static registry of MonoBehaviours and, for each one, of its fields and methods marked
 * with Command, found by reflection when it subscribes. Records are grouped into one Minion per
 * object, created on first use. Parse turns typed text into a value of a given type.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;
using String = System.String;

namespace DalbeNix.Orion
{
	public static class Orion
	{
		#region INFORMAITON

		[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
		public class Command : Attribute
		{
			public string          description;
			public string          category;
			/// <summary>
			/// The step defaults to 1. A range left at zero sets no bounds.
			/// </summary>
			public int             stepInt = 1;
			public Vector2Int      rangeInt;
			public Action          action;
			public float           stepFloat = 1f;
			public Vector2         rangeFloat;

			public Command(string description = null) { this.description = description; }
		}

		public class MethodReference
		{
			public MethodInfo info;
			public Command    attribute;
		}

		public class FieldReference
		{
			public string  field;
			public Command attribute;
		}

		[Serializable]
		public class Minion
		{
			public MonoBehaviour               mono;
			public List<FieldReference>        fields;
			public List<MethodReference>       methods;
		}
		#endregion

		public static List<MonoBehaviour> monos;
		public static List<Minion>        minions;

		public static string              adress;
		public static string              password;

		/// <summary>
		/// Instance members only, both public and non-public. Static members are never collected.
		/// </summary>
		private const BindingFlags members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		private static void Field(MonoBehaviour mono, string field, Command attribute)
		{
			GetMinion(mono).fields.Add(new FieldReference { field = field, attribute = attribute });
		}

		private static void Method(MonoBehaviour mono, MethodInfo info, Command attribute)
		{
			GetMinion(mono).methods.Add(new MethodReference { info = info, attribute = attribute });
		}

		private static Minion GetMinion(MonoBehaviour mono)
		{
			// A record is created only when the first marked member is found, so an object with no
			// marked members gets none.
			Minion minion = minions.Find(m => m.mono == mono);
			if (minion == null)
				minions.Add(minion = new Minion { mono = mono, fields = new List<FieldReference>(), methods = new List<MethodReference>() });
			return minion;
		}

		public static void Clear()
		{
			monos.Clear();
			minions.Clear();
		}


		static Orion()
		{
			monos   = new List<MonoBehaviour>();
			minions = new List<Minion>();
		}

		public static void Subscribe(MonoBehaviour mono)
		{
			// Subscribing the same object twice does nothing, which keeps its members from being
			// listed twice.
			if (monos.Contains(mono)) return;
			monos.Add(mono);

			foreach (FieldInfo info in mono.GetType().GetFields(members))
				if (info.GetCustomAttribute<Command>() is Command attribute)
					Field(mono, info.Name, attribute);
			foreach (MethodInfo info in mono.GetType().GetMethods(members))
				if (info.GetCustomAttribute<Command>() is Command attribute)
					Method(mono, info, attribute);
		}

		public static void UnSubscribe(MonoBehaviour mono)
		{
			monos.Remove(mono);
			// Removes the object together with all of its collected members.
			minions.RemoveAll(m => m.mono == mono);
		}

		public static void Scan(MonoBehaviour[] monos)
		{
			foreach (MonoBehaviour mono in monos)
				Subscribe(mono);
		}

		/// <summary>
		/// Reads a typed value: enums by member name, vectors as "x, y(, z)", the rest as invariant text.
		/// </summary>
		public static object Parse(string text, Type type)
		{
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (type == typeof(Vector2) || type == typeof(Vector3))
			{
				// Example: "(1, 2)" is trimmed to "1, 2", split at the comma and parsed as 1 and
				// 2. Text with too few parts for a Vector3 throws when v[2] is read.
				float[] v = Array.ConvertAll(text.Trim('(', ')', ' ').Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
				return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
			}
			// Uses invariant culture, so "1.5" parses the same under any locale. Text that does
			// not fit the type throws.
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
