using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using String = System.String;

namespace DalbeNix.Orion
{
	public static class Orion
	{
		#region INFORMAITON

		/// <summary>
		/// Tags a field or a method on a scene script so it can be listed in the overlay; no other
		/// target is allowed.
		/// </summary>
		[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
		public class Command : Attribute
		{
			public string          description;
			/// <summary>
			/// The step and range members come in int and float pairs, so one attribute can
			/// describe either kind of numeric field.
			/// </summary>
			public int             stepInt;
			public Vector2Int      rangeInt;
			public Action          action;
			public float           stepFloat;
			public Vector2         rangeFloat;
		}

		public class MethodReference
		{
			public MethodInfo info;
			public Command    attribute;
		}

		/// <summary>
		/// Holds the field by name rather than as a FieldInfo, so the field must be looked up again
		/// before each read or write.
		/// </summary>
		public class FieldReference
		{
			public string  field;
			public Command attribute;
		}

		/// <summary>
		/// One entry per subscribed script, pairing it with its tagged fields and methods.
		/// </summary>
		[Serializable]
		public class Minion
		{
			public MonoBehaviour               mono;
			public List<FieldReference>        fields;
			public List<MethodReference>       methods;
		}
		#endregion

		/// <summary>
		/// Shared by every scene, because the class is static.
		/// </summary>
		public static List<MonoBehaviour> monos;
		public static List<Minion>        minions;

		public static string              adress;
		public static string              password;

		private static void Field(MonoBehaviour mono, string field, Command attribute)
		{
		}

		private static void Method(MonoBehaviour mono, MethodInfo info, Command attribute)
		{
		}

		private static Minion GetMinion(MonoBehaviour mono)
		{
			return null;
		}

		public static void Clear()
		{
		}


		static Orion()
		{
		}

		public static void Subscribe(MonoBehaviour mono)
		{
		}

		public static void UnSubscribe(MonoBehaviour mono)
		{
		}

		public static void Scan(MonoBehaviour[] monos)
		{
		}
	}
}
