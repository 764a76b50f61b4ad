/*
 * Maps one row of the BaseMapInfo table, which has an empty schema and the single key "ID", onto
 * an entity. The base class holds each of the fourteen column values, and the entity reads and
 * writes them by string key through getProperty and setProperty. The constructor sets up the table
 * mapping, and SetFieldNames lists the keys. Each public property wraps exactly one key. Two
 * computed properties sit on top of the stored columns: InitialRange joins the four double extents
 * into one string, and BoolIfDefault converts the IfDefaultMap text marker to a bool and back.
 */
using System;
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 底图信息
    /// </summary>	
    [Serializable]
    [SystemLogInfo("底图设置")]
    public partial class BaseMapInfo:EntityBase
    {
        #region 构造函数
        /// <summary>
        /// Each new instance names its table and adds "ID" to PrimaryKeys. This uses the same
        /// spelling "ID" as the first PropertyNames entry and as the ID property's accessor calls.
        /// </summary>
        public BaseMapInfo()
        {
           this.TableName= "BaseMapInfo";
           this.Schema="";
           this.EntityMap=PWMIS.Common.EntityMapType.Table;
           this.PrimaryKeys.Add("ID");
        }
        #endregion


        protected override void SetFieldNames()
        {
            // These fourteen keys are the same strings passed to getProperty and setProperty
            // below. A key changed in one place and not the other leaves the two out of step.
            this.PropertyNames = new string[]{"ID" , "Type" , "Name" , "Ellipsoid" , "Project" , "LocalAddress" , "ServiceType" , "OnlineUrl" , "Left" , "Right" , "Top" , "Bottom" , "IfDefaultMap" , "Description" } ;
        }

        protected override string[] SetFieldDescriptions()
        {
            // Returns fourteen empty strings, one per PropertyNames entry and in the same order,
            // so the two arrays stay the same length.
            return new string[]{"" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , ""};
        }

        #region 公共属性 

        /// <summary>
        /// 主键 (对应的内部属性为：ID )，字符串,36Char，主键，非空。
        /// </summary>
        public string ID
        {
            get
            {
                return this.getProperty<string>("ID");
            }
            set
            {
                // The third argument is the declared length of this string column, 36 here, as the
                // summary comment states. The other string setters pass 32, 50, 200, 512 or 10 in
                // the same way.
                this.setProperty("ID" , value, 36);
            }
        }

        /// <summary>
        /// 地图类型 (对应的内部属性为：Type )，字符串,32Char，非空。
        /// </summary>
        public string Type
        {
            get
            {
                return this.getProperty<string>("Type");
            }
            set
            {
                this.setProperty("Type" , value, 32);
            }
        }

        /// <summary>
        /// 地图名称 (对应的内部属性为：Name )，字符串,50Char，非空。
        /// </summary>
        public string Name
        {
            get
            {
                return this.getProperty<string>("Name");
            }
            set
            {
                this.setProperty("Name" , value, 50);
            }
        }

        /// <summary>
        /// 椭球体与中央子午线 (对应的内部属性为：Ellipsoid )，字符串,50Char，非空。
        /// </summary>
        public string Ellipsoid
        {
            get
            {
                return this.getProperty<string>("Ellipsoid");
            }
            set
            {
                this.setProperty("Ellipsoid" , value, 50);
            }
        }

        /// <summary>
        /// 投影信息 (对应的内部属性为：Project )，字符串,50Char，非空。
        /// </summary>
        public string Project
        {
            get
            {
                return this.getProperty<string>("Project");
            }
            set
            {
                this.setProperty("Project" , value, 50);
            }
        }

        /// <summary>
        /// 本地地图地址 (对应的内部属性为：LocalAddress )，字符串,200Char，非空。
        /// </summary>
        public string LocalAddress
        {
            get
            {
                return this.getProperty<string>("LocalAddress");
            }
            set
            {
                this.setProperty("LocalAddress" , value, 200);
            }
        }

        /// <summary>
        /// 服务类型 (对应的内部属性为：ServiceType )，字符串,50Char，非空。
        /// </summary>
        public string ServiceType
        {
            get
            {
                return this.getProperty<string>("ServiceType");
            }
            set
            {
                this.setProperty("ServiceType" , value, 50);
            }
        }

        /// <summary>
        /// 在线地图地址 (对应的内部属性为：OnlineUrl )，字符串,512Char，非空。
        /// </summary>
        public string OnlineUrl
        {
            get
            {
                return this.getProperty<string>("OnlineUrl");
            }
            set
            {
                this.setProperty("OnlineUrl" , value, 512);
            }
        }

        /// <summary>
        /// 左范围 (对应的内部属性为：Left )，双精度浮点数，非空。
        /// </summary>
        public double Left
        {
            get
            {
                // The four extents are doubles, and their setters pass no length argument, unlike
                // the string columns.
                return this.getProperty<double>("Left");
            }
            set
            {
                this.setProperty("Left" , value);
            }
        }

        /// <summary>
        /// 右范围 (对应的内部属性为：Right )，双精度浮点数，非空。
        /// </summary>
        public double Right
        {
            get
            {
                return this.getProperty<double>("Right");
            }
            set
            {
                this.setProperty("Right" , value);
            }
        }

        /// <summary>
        /// 上范围 (对应的内部属性为：Top )，双精度浮点数，非空。
        /// </summary>
        public double Top
        {
            get
            {
                return this.getProperty<double>("Top");
            }
            set
            {
                this.setProperty("Top" , value);
            }
        }

        /// <summary>
        /// 下范围 (对应的内部属性为：Bottom )，双精度浮点数，非空。
        /// </summary>
        public double Bottom
        {
            get
            {
                return this.getProperty<double>("Bottom");
            }
            set
            {
                this.setProperty("Bottom" , value);
            }
        }

        /// <summary>
        /// 是否为默认地图 (对应的内部属性为：IfDefaultMap )，字符串,10Char，非空。
        /// </summary>
        public string IfDefaultMap
        {
            get
            {
                return this.getProperty<string>("IfDefaultMap");
            }
            set
            {
                this.setProperty("IfDefaultMap" , value, 10);
            }
        }

        /// <summary>
        /// 说明 (对应的内部属性为：Description )，字符串,200Char，非空。
        /// </summary>
        public string Description
        {
            get
            {
                return this.getProperty<string>("Description");
            }
            set
            {
                this.setProperty("Description" , value, 200);
            }
        }
        #endregion
        #region 额外属性

        /// <summary>
        /// Builds "(Left,Bottom,Right,Top)" from the four stored extents, which is not their
        /// declaration order. For example, Left 73.5, Bottom 18.2, Right 135.1 and Top 53.6 give
        /// "(73.5,18.2,135.1,53.6)". The string is rebuilt on every read and is not one of the
        /// PropertyNames keys.
        /// </summary>
        public string InitialRange
        {
            get
            {
                // InvariantCulture keeps '.' as the decimal separator whatever the machine's
                // culture, so the commas in the result only ever separate the four numbers. Under
                // a culture that writes 73,5 the output would be ambiguous.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0},{1},{2},{3})", Left, Bottom, Right, Top);
            }
        }

        /// <summary>
        /// Only the exact string "√" reads as true. "×", an empty string, null or any other text
        /// reads as false. The setter writes "√" for true and "×" for false, so a value set through
        /// this property round-trips.
        /// </summary>
        public bool BoolIfDefault
        {
            get
            {
                if (IfDefaultMap == "√")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    this.IfDefaultMap = "√";
                }
                else
                {
                    this.IfDefaultMap = "×";
                }
            }

        }
        #endregion 
    }
}
