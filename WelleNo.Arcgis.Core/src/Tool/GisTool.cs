/*
 * Base class for tools that act on one kind of map control and are bound as WPF commands, with the
 * control as the command parameter. Execute cancels the tool that is current for that control type
 * and checks the parameter and OnCanExecute. It then makes itself current and calls OnExecute, or
 * clears the current tool when it cannot run.
 */
using ESRI.ArcGIS.Controls;
using System;
using System.Windows.Input;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 一个地图编辑控件的工具
    /// </summary>
    /// <typeparam name="TControl">地图编辑控件的类型</typeparam>
    public abstract class GisTool<TControl> : IGisTool, ICommand where TControl : class
    {
        /// <summary>
        /// 工具的图标
        /// </summary>
        public abstract string Icon { get; set; }
        /// <summary>
        /// 工具的名称
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// 当执行命令被调用来确定该命令是否可执行时的方法
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        protected abstract bool OnCanExecute(TControl control);
        /// <summary>
        /// 执行命令时的方法
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        protected abstract bool OnExecute(TControl control);

        /// <summary>
        /// 当前所选的工具
        /// </summary>
        public static GisTool<TControl> Current { get; private set; }

        public Type AcceptType
        {
            get { return typeof(TControl); }
        }

        /// <summary>
        /// Raised only through RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            CheckParameter(parameter);
            // A null parameter passes the check, so OnCanExecute receives null.
            return OnCanExecute(parameter as TControl);
        }


        /// <summary>
        /// 取消命令时调用
        /// </summary>
        public virtual void Cancel()
        {

        }

        public void Execute(object parameter)
        {
            // Current is static per closed generic type, so map tools and page layout tools each
            // keep their own; the current tool is cancelled even when it is this same tool.
            if (GisTool<TControl>.Current != null)
            {
                GisTool<TControl>.Current.Cancel();
            }
            // If CanExecute throws for a parameter of the wrong type, the old tool has already
            // been cancelled but remains in Current; the result of OnExecute is ignored.
            if (this.CanExecute(parameter))
            {
                GisTool<TControl>.Current = this;
                this.OnExecute(parameter as TControl);
            }
            else
            {
                GisTool<TControl>.Current = null;
            }
        }

        private void CheckParameter(object parameter)
        {
            if (parameter != null && !(parameter is TControl))
            {
                throw new ArgumentException(
                    string.Format(
                        "命令参数parameter类型为{0}，而不是{1}类型的实例",
                        parameter.GetType(),
                        typeof(TControl)));
            }
        }

        protected void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
