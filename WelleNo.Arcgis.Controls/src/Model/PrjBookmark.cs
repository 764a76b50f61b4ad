/*
 * Maps rows of the prj_bookmark table onto an entity for the PWMIS data layer. Each row is a saved
 * map view with a name, an extent as min/max X and Y, a thumbnail, a stored list of layer names,
 * and the creating user and time. Every property reads and writes through the base class's field
 * store under its lower-case column name, and id is registered as the primary key.
 */
using System;
using PWMIS.Common;
using PWMIS.DataMap.Entity;

namespace WelleNo.Arcgis.Controls.Model
{
    /// <summary> prj_bookmark
    ///     地图工程标签表
    /// </summary>
    [Serializable]
    public class PrjBookmark : EntityBase
    {
        /// <summary>
        ///	 构造函数
        /// </summary>
        public PrjBookmark()
        {
            this.TableName = "prj_bookmark";			//映射的表名
            this.Schema = "";			//架构名
            this.EntityMap = EntityMapType.Table;	//实体类映射方式
            this.PrimaryKeys.Add("id");			//加入主键
        }
        #region Property
        /// <summary>
        /// id
        /// </summary>
        public string Id
        {
            get { return this.getProperty<string>("id"); }
            // String columns pass a third argument to setProperty: 72 here, 200 for name and
            // createuser, and 2000 for the layer list. The decimal, date and byte-array columns
            // pass none.
            set { this.setProperty("id", value, 72); }
        }
        /// <summary>
        /// 书签名称
        /// </summary>
        public string Name
        {
            get { return this.getProperty<string>("name"); }
            set { this.setProperty("name", value, 200); }
        }
        /// <summary>
        /// 范围
        /// </summary>
        public decimal MinX
        {
            get { return this.getProperty<decimal>("minx"); }
            set { this.setProperty("minx", value); }
        }
        /// <summary>
        /// miny
        /// </summary>
        public decimal MinY
        {
            get { return this.getProperty<decimal>("miny"); }
            set { this.setProperty("miny", value); }
        }
        /// <summary>
        /// maxx
        /// </summary>
        public decimal MaxX
        {
            get { return this.getProperty<decimal>("maxx"); }
            set { this.setProperty("maxx", value); }
        }
        /// <summary>
        /// maxy
        /// </summary>
        public decimal MaxY
        {
            get { return this.getProperty<decimal>("maxy"); }
            set { this.setProperty("maxy", value); }
        }
        /// <summary>
        /// 缩略图
        /// </summary>
        public byte[] Thumbnail
        {
            // Kept as raw bytes in the row; nothing here checks their size or format.
            get { return this.getProperty<byte[]>("thumbnail"); }
            set { this.setProperty("thumbnail", value); }
        }
        /// <summary>
        /// 保存的图层
        /// </summary>
        public string LayerNameList
        {
            get { return this.getProperty<string>("layernamelist"); }
            set { this.setProperty("layernamelist", value, 2000); }
        }
        /// <summary>
        /// createuser
        /// </summary>
        public string CreateUser
        {
            get { return this.getProperty<string>("createuser"); }
            set { this.setProperty("createuser", value, 200); }
        }
        /// <summary>
        /// createtime
        /// </summary>
        public DateTime CreateTime
        {
            get { return this.getProperty<DateTime>("createtime"); }
            set { this.setProperty("createtime", value); }
        }
        #endregion
        #region Extend Property
        #endregion
        #region Method
        /// <summary>
        /// These column names must match the keys used by the property accessors above. There are
        /// ten, in the same order as the ten entries returned by SetFieldDescriptions.
        /// </summary>
        protected override void SetFieldNames()
        {
            this.PropertyNames = new string[]{
                "id",
                "name",
                "minx",
                "miny",
                "maxx",
                "maxy",
                "thumbnail",
                "layernamelist",
                "createuser",
                "createtime"
                };
        }

        /// <summary>
        /// Gives one description per column, position for position with PropertyNames, so adding a
        /// column means adding an entry to both arrays.
        /// </summary>
        protected override string[] SetFieldDescriptions()
        {
            return new string[]{
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
                };
        }
        #endregion
    }
}
