// Stand-in for the MvvmCross Messenger plugin (not served here): messages published to the
// subscribers of their type. Subscriptions are weak: the hub holds the action weakly and
// the returned token holds it strongly, so a subscription lives as long as its token is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action<MvxSubscriptionToken> unsubscribe;

        internal MvxSubscriptionToken(object action, Action<MvxSubscriptionToken> unsubscribe)
        {
            Action = action;
            this.unsubscribe = unsubscribe;
        }

        /// <summary>Keeps a weakly subscribed action alive.</summary>
        internal object Action { get; }

        public void Dispose() => unsubscribe(this);
    }

    /// <summary>
    /// This stub declares only these three members. The MvvmCross messenger also subscribes on
    /// thread-pool threads, unsubscribes by token and counts subscriptions. Its Subscribe methods
    /// also take a strong-or-weak reference choice and a tag, where here every subscription is
    /// weak.
    /// </summary>
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, true);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> matching;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Action.TryGetTarget(out _));
                matching = subscriptions.Where(s => s.MessageType.IsAssignableFrom(typeof(TMessage))).ToList();
            }
            foreach (var subscription in matching)
            {
                if (!subscription.Action.TryGetTarget(out var action))
                {
                    continue;
                }
                var deliver = (Action<TMessage>)action;
                if (subscription.OnMainThread)
                {
                    MvxMainThread.Run(() => deliver(message));
                }
                else
                {
                    deliver(message);
                }
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, bool onMainThread)
        {
            var token = new MvxSubscriptionToken(deliveryAction, Remove);
            lock (subscriptions)
            {
                subscriptions.Add(new Subscription
                {
                    Token = new WeakReference<MvxSubscriptionToken>(token),
                    MessageType = typeof(TMessage),
                    Action = new WeakReference<Delegate>(deliveryAction),
                    OnMainThread = onMainThread
                });
            }
            return token;
        }

        private void Remove(MvxSubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token.TryGetTarget(out var t) && t == token);
            }
        }

        private sealed class Subscription
        {
            public WeakReference<MvxSubscriptionToken> Token;
            public Type MessageType;
            public WeakReference<Delegate> Action;
            public bool OnMainThread;
        }
    }
}
