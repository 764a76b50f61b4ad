/*
 * Gathers context-menu items for one tree node: handlers call AddMenu for each entry, and each
 * created MenuItem runs its action when clicked, doing nothing if the action was null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace WelleNo.Controls
{
    public class RequestContextMenuEventArgs : EventArgs
    {
        public RequestContextMenuEventArgs(object node)
        {
            this.Menus = new List<MenuItem>();
            this.TargetNode = node;
        }

        public List<MenuItem> Menus { get; }
        public object TargetNode { get; }

        public void AddMenu(string header, Action action)
        {
            var menu = new MenuItem()
            {
                Header = header,
            };
            menu.Click += (s, e) =>
            {
                action?.Invoke();
            };
            Menus.Add(menu);
        }
    }
}
