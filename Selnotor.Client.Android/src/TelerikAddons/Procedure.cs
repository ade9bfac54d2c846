/*
 * Exposes a C# action to Telerik's Java code as an IProcedure with no result.
 */
using System;
using Com.Telerik.Android.Common;

namespace Selnotor.Client.Android.TelerikAddons
{
    public class Procedure<TIn> : Java.Lang.Object, IProcedure where TIn : Java.Lang.Object
    {
        private readonly Action<TIn> action;

        public Procedure(Action<TIn> action)
        {
            this.action = action;
        }

        public void Apply(Java.Lang.Object p0)
        {
            // Throws InvalidCastException if the argument is not a TIn.
            action((TIn)p0);
        }
    }
}
