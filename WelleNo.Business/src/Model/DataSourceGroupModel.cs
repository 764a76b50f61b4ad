/*
 * Describes one group of data sources by name, group and remarks, and turns a chosen entry of
 * Paths into a runtime Type. Setting CurrentType picks that entry, builds a WelleNo.Business type
 * name from it, loads the Type and notifies both CurrentType and ModelType, while Model is left
 * for callers to fill.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;

namespace WelleNo.Business.Model
{
    public class DataSourceGroupModel:BindableBase
    {
        /// <summary>
        /// Both lists start empty rather than null; adding to them in place raises no notification,
        /// and only replacing a whole list through its setter does.
        /// </summary>
        private List<string> _paths = new List<string>();
        private List<string> _types = new List<string>();
        private int _currentType;
        private string _group;
        private string _name;
        private string _remarks;

        public string Group
        {
            get => _group;
            set
            {
                _group = value;
                RaisePropertiesChanged(nameof(Group));
            }
        }


        public List<string> Types
        {
            get => _types;
            set
            {
                _types = value;
                RaisePropertiesChanged(nameof(Types));
            }
        }

        public int CurrentType
        {
            get => _currentType;
            set
            {
                _currentType = value;
                // Paths entries are slash-separated relative names: "/Main/Model/FTPModel" yields
                // "WelleNo.Business.Main.Model.FTPModel". Paths must be filled before CurrentType
                // is set, or indexing throws.
                var type = "WelleNo.Business" + Paths[value].Replace("/",".");
                // Type.GetType with a name that carries no assembly searches only the calling
                // assembly and mscorlib, and returns null when nothing matches.
                ModelType = Type.GetType(type);
                RaisePropertiesChanged(nameof(CurrentType));
                // ModelType is a plain auto-property with no notification of its own, so its
                // change is announced here.
                RaisePropertiesChanged(nameof(ModelType));
            }
        }

        public Type ModelType { get; set; }
        public Object Model { get; set; }

        public List<string> Paths
        {
            get => _paths;
            set
            {
                _paths = value;
                RaisePropertiesChanged(nameof(Paths));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertiesChanged(nameof(Name));
            }
        }

        public string Remarks
        {
            get => _remarks;
            set
            {
                _remarks = value;
                RaisePropertiesChanged(nameof(Remarks));
            }
        }
    }
}
