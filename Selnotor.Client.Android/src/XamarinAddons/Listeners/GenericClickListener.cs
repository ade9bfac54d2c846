/*
 * Adapts a .NET Action to Android's View.IOnClickListener: each click invokes the action given to
 * the constructor, and a null action makes clicks do nothing.
 */
using System;
using Java.Lang;

namespace Selnotor.Client.Android.XamarinAddons.Listeners
{
  public sealed class GenericClickListener : Java.Lang.Object, global::Android.Views.View.IOnClickListener
  {
    private readonly Action action;

    public GenericClickListener(Action click)
    {
      action = click;
    }

    public void OnClick(global::Android.Views.View v)
    {
      action?.Invoke();
    }
  }
}
