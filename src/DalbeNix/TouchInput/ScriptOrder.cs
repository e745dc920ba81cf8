/*
 * Custom attribute with one integer order field, which attribute usage sets as a named argument.
 */
using System;

namespace DalbeNix.TouchInput
{
	public class ScriptOrder : Attribute
	{
		public int order;
	}
}
