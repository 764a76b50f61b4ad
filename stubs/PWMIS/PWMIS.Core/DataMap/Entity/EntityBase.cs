// Stand-in for PWMIS.DataMap.Entity.EntityBase of the PWMIS (PDF.NET SOD) ORM: an entity keeps its
// field values by column name; reading a property while an OQL is built tells the OQL which field
// is meant.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PWMIS.Common;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 实体类基类
    /// </summary>
    [Serializable]
    public abstract class EntityBase : System.ComponentModel.INotifyPropertyChanged
    {
        private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private string[] propertyNames;

        [NonSerialized]
        private OQL boundOql;

        // Set by the entity classes; not public, so that code listing an entity's public properties
        // (exports, grids) sees only its fields. GetTableName() gives the table name.
        protected internal string TableName { get; set; }

        protected internal string Schema { get; set; }

        protected internal EntityMapType EntityMap { get; set; }

        public List<string> PrimaryKeys { get; } = new List<string>();

        /// <summary>
        /// 字段名（列名），未设置时由 SetFieldNames 给出
        /// </summary>
        public string[] PropertyNames
        {
            get
            {
                if (propertyNames == null)
                    SetFieldNames();
                return propertyNames ?? values.Keys.ToArray();
            }
            set => propertyNames = value;
        }

        /// <summary>
        /// 与 PropertyNames 一一对应的字段值
        /// </summary>
        public object[] PropertyValues => PropertyNames.Select(n => values.TryGetValue(n.Trim(), out var v) ? v : null).ToArray();

        public object this[string propertyName]
        {
            get
            {
                boundOql?.PushField(propertyName.Trim());
                return values.TryGetValue(propertyName.Trim(), out var v) ? v : null;
            }
            set => setProperty(propertyName, value);
        }

        protected virtual void SetFieldNames()
        {
        }

        protected virtual string[] SetFieldDescriptions()
        {
            return new string[0];
        }

        public string GetTableName()
        {
            return TableName;
        }

        protected T getProperty<T>(string propertyName)
        {
            var name = propertyName.Trim();
            boundOql?.PushField(name);
            if (!values.TryGetValue(name, out var value))
                return default(T);
            return (T)ChangeType(value, typeof(T));
        }

        protected void setProperty(string propertyName, object value)
        {
            values[propertyName.Trim()] = value is DBNull ? null : value;
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyOf(propertyName)));
        }

        /// <summary>
        /// 属性值改变时引发，参数为该字段对应的属性名（字段名去掉下划线后忽略大小写相同），没有则为字段名
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private string PropertyOf(string field)
        {
            var key = field.Trim().Replace("_", "");
            return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(p => p.DeclaringType != typeof(EntityBase) && string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase))?.Name ?? field.Trim();
        }

        /// <summary>
        /// 重置修改状态。本替身保存实体时写入它持有的全部字段值，每个字段本来就算作已修改，
        /// 所以 true（全部标记为已修改）已经成立；调用方只传 true
        /// </summary>
        public void ResetChanges(bool allChanged)
        {
        }

        protected void setProperty(string propertyName, string value, int maxLength)
        {
            if (value != null && maxLength > 0 && value.Length > maxLength)
                throw new ArgumentException($"字段 {propertyName} 的值长度 {value.Length} 超出了最大长度 {maxLength}");
            setProperty(propertyName, (object)value);
        }

        public object Clone()
        {
            var copy = (EntityBase)MemberwiseClone();
            copy.boundOql = null;
            copy.values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
            return copy;
        }

        /// <summary>
        /// 将本实体中同名属性的非空值复制到目标对象
        /// </summary>
        public void MapToPOCO(object pocoObject)
        {
            var own = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.DeclaringType != typeof(EntityBase) && p.CanRead && p.GetIndexParameters().Length == 0);
            foreach (var p in own)
            {
                var target = pocoObject.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (target == null || !target.CanWrite || target.DeclaringType == typeof(EntityBase))
                    continue;
                var v = p.GetValue(this);
                if (v != null && target.PropertyType.IsInstanceOfType(v))
                    target.SetValue(pocoObject, v);
            }
        }

        internal void Bind(OQL oql)
        {
            boundOql = oql;
        }

        internal void Unbind(OQL oql)
        {
            if (boundOql == oql)
                boundOql = null;
        }

        /// <summary>
        /// 字段在 PropertyNames 中的写法（忽略大小写与首尾空格），没有则原样返回
        /// </summary>
        internal string ColumnOf(string name)
        {
            return PropertyNames.FirstOrDefault(n => string.Equals(n.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))?.Trim() ?? name.Trim();
        }

        internal bool HasValue(string name)
        {
            return values.ContainsKey(name.Trim());
        }

        internal object GetValue(string name)
        {
            return values.TryGetValue(name.Trim(), out var v) ? v : null;
        }

        internal void SetValue(string name, object value)
        {
            setProperty(name, value);
        }

        internal static object ChangeType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(string))
                return value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string s)
            {
                if (string.IsNullOrWhiteSpace(s))
                    return ChangeType(null, type);
                if (target == typeof(DateTime))
                    return DateTime.Parse(s, CultureInfo.InvariantCulture);
                if (target == typeof(Guid))
                    return Guid.Parse(s);
                if (target == typeof(bool) && int.TryParse(s, out var i))
                    return i != 0;
            }
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
