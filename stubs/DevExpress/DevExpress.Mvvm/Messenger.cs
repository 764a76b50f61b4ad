// Stand-in for DevExpress.Mvvm.Messenger / IMessenger (DevExpress MVVM library):
// message passing by message type and optional token, recipients held weakly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// There is no Unregister here, unlike DevExpress. A registration leaves the list only when a
    /// Send finds that its recipient has been collected.
    /// </summary>
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, object token, bool receiveInheritedMessages, Action<TMessage> action);
        void Send<TMessage>(TMessage message, Type messageTargetType, object token);
    }

    public class Messenger : IMessenger
    {
        private static IMessenger defaultMessenger;

        /// <summary>
        /// Read-only here, unlike DevExpress, where Messenger.Default can be replaced.
        /// </summary>
        public static IMessenger Default => defaultMessenger ?? (defaultMessenger = new Messenger());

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
    }

    public static class MessengerExtensions
    {
        public static void Register<TMessage>(this IMessenger messenger, object recipient, object token, Action<TMessage> action)
            => messenger.Register(recipient, token, false, action);

        public static void Send<TMessage>(this IMessenger messenger, TMessage message, object token)
            => messenger.Send(message, null, token);
    }
}
