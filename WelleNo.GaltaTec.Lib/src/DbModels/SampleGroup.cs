/*
 * Maps rows of the SampleGroup table onto PWMIS entity objects and gives groups an identity based
 * on GroupId alone. Equals, GetHashCode, == and != all compare GroupId, so two objects with the
 * same id count as equal and hash alike in sets and dictionaries. IComparer.Compare and
 * IComparable.CompareTo order groups by ascending GroupId, and the <, <=, > and >= operators build
 * on CompareTo with their own null checks. GroupName takes no part in equality or ordering.
 */
using PWMIS.DataMap.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("采样小组管理表")]
    public class SampleGroup : EntityBase, IComparer<SampleGroup>, IComparable
    {
        public SampleGroup()
        {
            this.TableName = "SampleGroup";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            // The integer "group_id" is the key column and the value every comparison below uses.
            PrimaryKeys.Add("group_id");
			
        }
		protected override void SetFieldNames()
        {
            this.PropertyNames = new string[]{"group_id","group_name"};
        }
        #region 属性

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int GroupId
        {
            get { return this.getProperty<int>("group_id"); }
            set { this.setProperty("group_id", value); }
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string GroupName
        {
            get { return this.getProperty<string>("group_name"); }
            set { this.setProperty("group_name", value, 50);}
        }

    	#endregion
    
    	#region 扩展属性

        public int Compare(SampleGroup x, SampleGroup y)
        {

           

            // Both arguments are dereferenced, so neither may be null. For ids 2 and 5 this
            // returns a negative number.
            return x.GroupId.CompareTo(y.GroupId);
        }

        public int CompareTo(object obj)
        {

            // Accepts any object. A null or a non-SampleGroup argument returns -1, so this group
            // sorts before it.
            SampleGroup test = obj as SampleGroup;
            if (test != null)
            {

                return this.GroupId.CompareTo(test.GroupId);
            }

            return -1;
        }

        public static bool operator == (SampleGroup x, SampleGroup y)
        {
            // Two nulls are equal, and one null against a group is unequal. Only when both are
            // non-null are the ids compared.
            if (x is null || y is null)
            {
                return x is null && y is null;
            }
            return x.GroupId == y.GroupId;

        }

        public static bool operator != (SampleGroup x, SampleGroup y)
        {
            return !(x == y);
        }

        /// <summary>
        /// A static overload that dereferences both arguments, so callers must pass non-null
        /// groups.
        /// </summary>
        public static bool Equals(SampleGroup x, SampleGroup y)
        {

            return x.GroupId == y.GroupId ;

        }

        public override bool Equals(object obj)
        {
            // Reference identity short-circuits first, and then a null argument gives false before
            // any cast.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }


            SampleGroup test = obj as SampleGroup;

            if (test != null)
            {

                return this.GroupId == test.GroupId ;
            }
            return false;

        }



        public override int GetHashCode()
        {
            // Hashes GroupId alone, which matches Equals: groups with equal ids always share a
            // hash code.
            return this.GroupId.GetHashCode() ;
        }

        #region 重载小于大于运算符

        public static bool operator < (SampleGroup left, SampleGroup right)
        {
            // A null left is less than any non-null right, and null < null is false. Otherwise it
            // defers to CompareTo, which returns -1 for a null right.
            return left is null? !(right is null) : left.CompareTo(right) < 0;
        }

        public static bool operator <= (SampleGroup left, SampleGroup right)
        {
            // A null left always gives true. Otherwise CompareTo decides, and a null right gives
            // -1, so the result is true.
            return left is null || left.CompareTo(right) <= 0;
        }

        public static bool operator > (SampleGroup left, SampleGroup right)
        {
            // A null left always gives false. A null right makes CompareTo return -1, so the
            // result is false.
            return !(left is null) && left.CompareTo(right) > 0;
        }

        public static bool operator >= (SampleGroup left, SampleGroup right)
        {
            // A null left is true only when right is also null. A non-null left against a null
            // right gets -1 from CompareTo, so the result is false.
            return left is null? right is null : left.CompareTo(right) >= 0;
        }
        #endregion
        #endregion
    }

}
