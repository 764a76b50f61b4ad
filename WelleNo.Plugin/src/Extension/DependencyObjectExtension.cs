/*
 * Walks a WPF element tree lazily, depth first, yielding each descendant assignable to T before
 * that descendant's own children. GetChildren is the single walker. The first and last helpers
 * take its first or last match; the OrDefault forms return null and the others throw
 * InvalidOperationException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WelleNo.Plugin.Extension
{
    public static class DependencyObjectExtension
    {
        /// <summary>
        /// 深度优先遍历
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject control) where T : DependencyObject
        {
            // A null node yields nothing; this also ends recursion for logical children that are
            // not DependencyObjects, such as plain strings, since the as cast gives null.
            if (control == null) yield break;

            var childrenCount = 0;
            // Only Visual and Visual3D nodes have visual children; an InvalidOperationException
            // here leaves the count at 0, so the logical tree is used instead.
            try
            {
                if (control is Visual)
                    childrenCount = VisualTreeHelper.GetChildrenCount(control);
                else if (control is System.Windows.Media.Media3D.Visual3D)
                    childrenCount = VisualTreeHelper.GetChildrenCount(control);
            }
            catch (InvalidOperationException) { }


            // The logical tree is searched only when there are no visual children, so a node with
            // visual children has its logical children ignored.
            if (childrenCount == 0)
            {
                foreach (var item in LogicalTreeHelper.GetChildren(control))
                {
                    // IsAssignableFrom lets subclasses of T match too.
                    if (typeof(T).IsAssignableFrom(item.GetType()))
                        yield return (T)item;

                    foreach (var child2 in (item as DependencyObject).GetChildren<T>())
                        yield return child2;
                }
            }

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(control, i);

                if (typeof(T).IsAssignableFrom(child.GetType()))
                    yield return (T)child;

                foreach (var item in child.GetChildren<T>())
                    yield return item;
            }
        }

        /// <summary>
        /// 获取第一个子控件，找不到则抛异常
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static T GetFirstChild<T>(this DependencyObject control) where T : DependencyObject
        {
            var result = control.GetFirstChildOrDefault<T>();

            return result ?? throw new InvalidOperationException();
        }

        /// <summary>
        /// 获取第一个子控件，找不到则返回 null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static T GetFirstChildOrDefault<T>(this DependencyObject control) where T : DependencyObject => control.GetChildren<T>().FirstOrDefault();

        /// <summary>
        /// 获取最后一个子控件，找不到则抛异常
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static T GetLastChild<T>(this DependencyObject control) where T : DependencyObject
        {
            // Enumerates the whole subtree to reach the last match, so it costs a full walk even
            // when a match appears early.
            var result = control.GetLastChildOrDefault<T>();

            return result ?? throw new InvalidOperationException();
        }

        /// <summary>
        /// 获取最后一个子控件，找不到则返回 null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static T GetLastChildOrDefault<T>(this DependencyObject control) where T : DependencyObject => control.GetChildren<T>().LastOrDefault();
    }
}
