/*
 * Returns obj's runtime type, or the declared type T when obj is null.
 */
using System;

namespace Selnotor.WebBackend.Utils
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
