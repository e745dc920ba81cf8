/*
 * Copies one component's state onto another of the exact same runtime type by reflection, writable
 * properties first and then fields.
 */
using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class ComponentX
    {
        public static T CopyFieldsOf<T>(this Component comp, T other) where T : Component
        {
            var type = comp.GetType();
            // Only the runtime types are compared, so matching T is not enough and differing types
            // yield null.
            if (type != other.GetType()) return null; // type mis-match
            // DeclaredOnly limits copying to members declared on that type itself, so inherited
            // ones are left as they were.
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.DeclaredOnly;
            var pinfos = type.GetProperties(flags);
            foreach (var pinfo in pinfos)
            {
                if (pinfo.CanWrite)
                {
                    try
                    {
                        // Camera-typed properties are skipped, and a property whose getter or
                        // setter throws is left unchanged.
                        if (pinfo.PropertyType == typeof(Camera)) continue;
                        pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
                    }
                    catch { } // In case of NotImplementedException
                }
            }
            System.Reflection.FieldInfo[] finfos = type.GetFields(flags);
            foreach (var finfo in finfos)
            {
                finfo.SetValue(comp, finfo.GetValue(other));
            }
            return comp as T;
        }
    }
}
