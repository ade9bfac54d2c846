/*
 * Returns the runtime type of a value, or the static type T when the value is null.
 */
using System;

namespace Selnotor.Shared.Core.Helpers
{
	public static class TypeHelper
	{
		public static Type GetSaveType<T>(T obj)
		{
			if (obj == null)
			{
				return typeof(T);
			}
			return obj.GetType();
		}
	}
}
