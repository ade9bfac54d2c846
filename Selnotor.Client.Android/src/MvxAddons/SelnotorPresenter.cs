/*
 * An Android view presenter with no behaviour of its own; it hands the view assemblies to
 * MvvmCross's base presenter.
 */
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Platforms.Android.Presenters;

namespace Selnotor.Client.Android.MvxAddons
{
    public sealed class SelnotorPresenter : MvxAndroidViewPresenter
    {
        public SelnotorPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }
    }
}
