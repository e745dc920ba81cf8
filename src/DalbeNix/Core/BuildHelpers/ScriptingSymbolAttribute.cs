/*
 * Attribute for classes and methods that carries one string, read back through Value.
 */
using System;

namespace DalbeNix.Core.BuildHelpers
{
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
   public class ScriptingSymbolAttribute : Attribute
   {
      private string value;

      public string Value => value;

      public ScriptingSymbolAttribute(string value) => this.value = value;
   }
}
