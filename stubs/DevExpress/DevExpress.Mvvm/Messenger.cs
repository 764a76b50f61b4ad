// Stand-in for DevExpress.Mvvm.Messenger / IMessenger (DevExpress MVVM library):
// message passing by message type and optional token, recipients held weakly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, object token, bool receiveInheritedMessages, Action<TMessage> action);
        void Send<TMessage>(TMessage message, Type messageTargetType, object token);
        void Unregister(object recipient);
        void Unregister<TMessage>(object recipient, object token, Action<TMessage> action);
    }

    public class Messenger : IMessenger
    {
        private static IMessenger defaultMessenger;

        public static IMessenger Default
        {
            get => defaultMessenger ?? (defaultMessenger = new Messenger());
            set => defaultMessenger = value;
        }

        private sealed class Registration
        {
            public WeakReference Recipient;
            public object Token;
            public Type MessageType;
            public bool ReceiveInherited;
            public Delegate Action;
        }

        private readonly List<Registration> registrations = new List<Registration>();

        public void Register<TMessage>(object recipient, object token, bool receiveInheritedMessages, Action<TMessage> action)
        {
            lock (registrations)
            {
                registrations.Add(new Registration
                {
                    Recipient = new WeakReference(recipient),
                    Token = token,
                    MessageType = typeof(TMessage),
                    ReceiveInherited = receiveInheritedMessages,
                    Action = action
                });
            }
        }

        public void Send<TMessage>(TMessage message, Type messageTargetType, object token)
        {
            List<Registration> targets;
            lock (registrations)
            {
                registrations.RemoveAll(r => !r.Recipient.IsAlive);
                targets = registrations.Where(r => Equals(r.Token, token)
                    && (r.MessageType == typeof(TMessage) || (r.ReceiveInherited && r.MessageType.IsAssignableFrom(typeof(TMessage))))
                    && (messageTargetType == null || messageTargetType.IsInstanceOfType(r.Recipient.Target)))
                    .ToList();
            }
            foreach (var r in targets)
                r.Action.DynamicInvoke(message);
        }

        public void Unregister(object recipient)
        {
            lock (registrations)
                registrations.RemoveAll(r => !r.Recipient.IsAlive || ReferenceEquals(r.Recipient.Target, recipient));
        }

        public void Unregister<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (registrations)
                registrations.RemoveAll(r => ReferenceEquals(r.Recipient.Target, recipient) && r.MessageType == typeof(TMessage)
                    && (token == null || Equals(r.Token, token)) && (action == null || Equals(r.Action, action)));
        }
    }

    public static class MessengerExtensions
    {
        public static void Register<TMessage>(this IMessenger messenger, object recipient, Action<TMessage> action)
            => messenger.Register(recipient, null, false, action);

        public static void Register<TMessage>(this IMessenger messenger, object recipient, object token, Action<TMessage> action)
            => messenger.Register(recipient, token, false, action);

        public static void Register<TMessage>(this IMessenger messenger, object recipient, bool receiveInheritedMessages, Action<TMessage> action)
            => messenger.Register(recipient, null, receiveInheritedMessages, action);

        public static void Send<TMessage>(this IMessenger messenger, TMessage message)
            => messenger.Send(message, null, null);

        public static void Send<TMessage>(this IMessenger messenger, TMessage message, object token)
            => messenger.Send(message, null, token);

        public static void Unregister<TMessage>(this IMessenger messenger, object recipient)
            => messenger.Unregister<TMessage>(recipient, null, null);

        public static void Unregister<TMessage>(this IMessenger messenger, object recipient, object token)
            => messenger.Unregister<TMessage>(recipient, token, null);
    }
}
