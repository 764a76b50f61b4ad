/*
 * Named filter over StorageItem values, identified by a type and prompt text.
 */
using System;


namespace WelleNo.Arcgis.Controls.Model
{
    public class StorageItemFilter
    {
        public StorageItemFilter(string type, string info)
        {
            this.Type = type;
            this.Info = info;
        }

        //
        // Summary:
        //     获取过滤器类型。
        public string Type { get; protected set; }
        //
        // Summary:
        //     获取过滤器提示信息。
        public string Info { get; protected set; }
        //
        // Summary:
        //    过滤方法
        public virtual bool Filter(StorageItem storageItem)
        {
            // The base filter accepts every item; subclasses override Filter and return false for
            // items to exclude.
            return true;
        }
        
    }
}
