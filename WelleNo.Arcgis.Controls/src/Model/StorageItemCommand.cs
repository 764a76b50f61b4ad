/*
 * Abstract base for an action on a StorageItem. Subclasses supply the parameter source and the Run
 * behaviour, while the type name and prompt text come from the constructor and can later be
 * changed only by subclasses.
 */
using System;

namespace WelleNo.Arcgis.Controls.Model
{
    public abstract class StorageItemCommand
    {
        public StorageItemCommand(string type, string info)
        {
            this.Type = type;
            this.Info = info;
        }

        //
        // Summary:
        //     获取命令类型。
        public string Type { get; protected set; }
        //
        // Summary:
        //     获取命令提示信息。
        public string Info { get; protected set; }
        //
        // Summary:
        //     获取此命令的参数源选项。
        public abstract StorageItemCommandParameterSource ParameterSource { get; }

        //
        // Summary:
        //     运行此命令。
        //
        // Parameters:
        //   storageItem:
        //     目标存储项目。
        public abstract void Run(StorageItem storageItem);
    }
}
