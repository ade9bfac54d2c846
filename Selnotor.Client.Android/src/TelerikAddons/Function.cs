/*
 * Exposes a C# delegate to Telerik's Java code as an IFunction.
 */
using System;
using Com.Telerik.Android.Common;

namespace Selnotor.Client.Android.TelerikAddons
{
    public class Function<TIn, TOut> : Java.Lang.Object, IFunction where TIn : Java.Lang.Object
    where TOut : Java.Lang.Object
    {
        private readonly Func<TIn, TOut> function;

        public Function(Func<TIn, TOut> function)
        {
            this.function = function;
        }

        public Java.Lang.Object Apply(Java.Lang.Object p0)
        {
            // Throws InvalidCastException if Java passes something other than TIn; the delegate's
            // result goes back to Java.
            return function((TIn)p0);
        }
    }
}
