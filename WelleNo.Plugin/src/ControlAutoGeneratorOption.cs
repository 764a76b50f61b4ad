/*
 * Shared settings and lifecycle events for automatically generated controls, reached through the
 * single Current instance because the constructor is private. Internal code fires OnShow, Closed,
 * Creating and CreateError through the Raise methods. Turning on AutowiredDataContextIfNotExists
 * hooks a handler onto OnShow. For a shown control without a DataContext, that handler maps its
 * type name to a view-model name via TypeNameToDataContext and asks the plugin provider for a
 * matching registered type.
 */
namespace WelleNo.Plugin
{
    using System;

    /// <summary>
    /// 控件自动生成配置信息        
    /// </summary>
    public sealed class ControlAutoGeneratorOption
    {
        /// <summary>
        /// 自动关闭控件
        /// </summary>
        public bool IsAutoDisposeControl { get; set; } = false;

        /// <summary>
        /// 自动填充窗口所有者              
        /// </summary>
        public bool AutoSetWindowOwner { get; set; } = true;

        /// <summary>
        /// 自动关联XmlData
        /// </summary>
        public bool AutoSaveDataContext { get; set; } = true;

        /// <summary>
        /// 类型名称转换为数据上下文的规则 默认类型+ViewModel         
        /// </summary>
        public Func<string, string> TypeNameToDataContext { get; set; } = (typeName) =>
        {
            // Null or empty names yield null, so no descriptor name can match later.
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            // Suffixes are tested in the order Page, Window, Control, and only one is stripped:
            // OrderPage becomes OrderViewModel, MainWindow becomes MainViewModel, and Foo becomes
            // FooViewModel.
            return typeName.EndsWith("Page", StringComparison.Ordinal) ? typeName.Substring(0, typeName.Length - 4) + "ViewModel" :
                   typeName.EndsWith("Window", StringComparison.Ordinal) ? typeName.Substring(0, typeName.Length - 6) + "ViewModel" :
                   typeName.EndsWith("Control", StringComparison.Ordinal) ? typeName.Substring(0, typeName.Length - 7) + "ViewModel" : typeName + "ViewModel";
        };

        /// <summary>
        /// 自动创建视图数据上下文
        /// </summary>
        bool autowiredDataContextIfNotExists { get; set; } = false;

        /// <summary>
        /// 自动创建视图数据上下文
        /// </summary>
        public bool AutowiredDataContextIfNotExists
        {
            get { return autowiredDataContextIfNotExists; }
            set
            {
                // Ignoring repeated assignments keeps ControlOnShow from being subscribed to
                // OnShow twice, or removed when it was never added.
                if (autowiredDataContextIfNotExists == value)
                    return;
                autowiredDataContextIfNotExists = value;
                if (autowiredDataContextIfNotExists)
                {
                    OnShow += ControlOnShow;
                    return;
                }
                OnShow -= ControlOnShow;
            }
        }

        /// <summary>
        /// 创建数据上下文         
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlOnShow(object sender, EventArgs e)
        {
            // Uses reflection, so any sender with a public DataContext property is handled;
            // senders without one are skipped.
            var senderType = sender.GetType();
            var dataContextProperty = senderType.GetProperty("DataContext");
            if (dataContextProperty == null)
            {
                return;
            }
            var dataContext = dataContextProperty.GetValue(sender);
            // An existing DataContext is never replaced, and the flag is checked again before any
            // lookup.
            if (dataContext == null && AutowiredDataContextIfNotExists)
            {
                var dataContextTypeName = TypeNameToDataContext.Invoke(senderType.Name);
                // Scans every registered descriptor and matches by simple type name, interface or
                // implementation, so namespaces are ignored; the first match wins and the instance
                // is created from its implementation type. If nothing matches, the DataContext
                // stays null.
                foreach (var item in AppHost.Current.PluginProvider.PluginDescriptors)
                {
                    if (item.InterfaceType.Name == dataContextTypeName || item.ImplementationType.Name == dataContextTypeName)
                    {
                        dataContext = AppHost.Current.PluginProvider.Get(item.ImplementationType);
                        dataContextProperty.SetValue(sender, dataContext);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 页面打开后触发          
        /// </summary>  
        public event EventHandler OnShow;

        /// <summary>
        /// 页面关闭触发              
        /// </summary>  
        public event EventHandler Closed;

        /// <summary>
        /// 页面创建触发   
        /// </summary>  
        public event EventHandler Creating;

        /// <summary>
        /// 页面创建失败触发    
        /// </summary>  
        public event EventHandler CreateError;

        private ControlAutoGeneratorOption()
        { }

        /// <summary>
        /// Single instance shared by all internal callers.
        /// </summary>
        internal static ControlAutoGeneratorOption Current { get; } = new ControlAutoGeneratorOption();


        internal void RaiseOnShow(object sender, EventArgs args)
        {
            OnShow?.Invoke(sender, args);
        }

        internal void RaiseClosed(object sender, EventArgs args)
        {
            Closed?.Invoke(sender, args);
        }

        internal void RaiseCreating(object sender, EventArgs args)
        {
            Creating?.Invoke(sender, args);
        }

        internal void RaiseCreateError(object sender, EventArgs args)
        {
            CreateError?.Invoke(sender, args);
        }
    }
}
