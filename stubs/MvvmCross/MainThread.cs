// Stand-in for MvvmCross (not served here): main-thread invocation. A host that has a main thread
// registers an IMvxMainThreadDispatcher; without one, actions run on the calling thread.
using System;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public static class MvxMainThread
    {
        public static void Run(Action action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxMainThreadDispatcher dispatcher))
            {
                dispatcher.RequestMainThreadAction(action, maskExceptions);
            }
            else
            {
                action();
            }
        }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }
    }
}
