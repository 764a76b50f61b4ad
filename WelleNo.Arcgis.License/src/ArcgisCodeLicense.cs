/*
 * Acquires an ArcGIS Engine license once per process and exposes the outcome through static
 * properties. InitializeApplication binds the runtime, tries the product codes in list order, and
 * stops at the first one that checks out. It then checks out each listed extension for that
 * product and records the result per extension in ExtensionCodes. ShutdownApplication checks the
 * extensions back in and shuts down the shared m_AoInitialize, so it must come after all other
 * ArcObjects use.
 */
using ESRI.ArcGIS;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;

namespace WelleNo.Arcgis.License
{
  
    public class ArcgisCodeLicense
    {
        // license code reference
        private static IAoInitialize m_AoInitialize;

        // ArcGIS产品授权列表
        private static List<esriLicenseProductCode> ProductList = new List<esriLicenseProductCode>
        {
            esriLicenseProductCode.esriLicenseProductCodeAdvanced,           // ArcInfo
            esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB,
            esriLicenseProductCode.esriLicenseProductCodeEngine,
        };

        // ArcGIS产品扩展模块授权列表
        private static List<esriLicenseExtensionCode> ExtensionList
            = new List<esriLicenseExtensionCode>()
            {
                esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst,  // 三维分析模块
			    esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst,     // 空间分析模块
			    esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork,     // 网络分析模块
            };

        // 产品授权编号
        public static esriLicenseProductCode ProductCode { get; private set; }

        //已经初始化标记
        public static bool AlreadyInitialized { get; private set; }

        /// <summary> 当前Arc授权是否包含第三方授权 /// </summary>
        public static bool IsExtensionAvailable { get; private set; }

        //扩展模块结果
        public static Dictionary<esriLicenseExtensionCode, bool> ExtensionCodes { get; }
           = new Dictionary<esriLicenseExtensionCode, bool>();

        /// <summary>
        /// Serializes InitializeApplication so that concurrent first callers do not both bind the
        /// runtime and initialize a license.
        /// </summary>
        private static object lockObj = new object();

        public static bool InitializeApplication()
        {
            lock (lockObj)
            {
                // A repeat call returns true at once without touching the license again.
                if (AlreadyInitialized)
                    return AlreadyInitialized;
                AlreadyInitialized = false;
                // bind to engine/ArcGIS runtime first!!!
                ESRI.ArcGIS.RuntimeManager.Bind(ESRI.ArcGIS.ProductCode.Engine);
                // The license object is created only after RuntimeManager.Bind has been called
                // above.
                m_AoInitialize = new AoInitializeClass();
                if (m_AoInitialize == null)
                {
                    AlreadyInitialized = false;
                }
                // Holds the status of the last product tried, so the exception message reflects
                // only that final attempt. For example, if Advanced is unavailable and Engine is
                // not licensed, the message describes Engine's status.
                esriLicenseStatus licenseStatus = esriLicenseStatus.esriLicenseUnavailable;
                // List order sets the priority: Advanced first, then EngineGeoDB, then Engine.
                foreach (var p in ProductList)
                {
                    licenseStatus = m_AoInitialize.IsProductCodeAvailable(p);
                    if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                    {
                        // Availability alone is not enough; only a checked-out status from
                        // Initialize counts as success.
                        licenseStatus = m_AoInitialize.Initialize(p);
                        if (licenseStatus == esriLicenseStatus.esriLicenseCheckedOut)
                        {
                            ProductCode = p;
                            AlreadyInitialized = true;
                            // Extensions are checked only for the product that actually
                            // initialized.
                            CheckOutExtensions(p);
                            string exten = "ArcGIS扩展模块:";
                            // Each line strips the shared enum prefix and left-aligns the rest in
                            // 20 characters. For example, the 3D Analyst code becomes "3DAnalyst"
                            // followed by its availability.
                            foreach (var k in ExtensionCodes.Keys)
                            {
                               exten = $"{exten}\n" +
                                    $"                     {k.ToString().Substring("esriLicenseExtensionCode".Length),-20}   {(ExtensionCodes[k] ? "可用" : "不可用")}";
                            }
                            return true;
                        }
                    }
                }
                // Reached only when no product in the list reaches the checked-out status.
                throw new Exception($"ArcGIS授权失败:{LicenseMessage(licenseStatus)}");
            }
        }

       
        //Do not make any call to ArcObjects after ShutDownApplication()
        public static void ShutdownApplication()
        {
            // Nothing is released if initialization never ran or shutdown already happened.
            if (m_AoInitialize == null)
                return;
            // Every listed extension is checked in, whether or not its checkout succeeded.
            ExtensionList.ForEach(c =>
            {
                m_AoInitialize.CheckInExtension(c);
            });
            m_AoInitialize.Shutdown();
            // Clearing the reference makes a second shutdown call return early.
            m_AoInitialize = null;
        }

        private static void CheckOutExtensions(esriLicenseProductCode productCode)
        {
            //extensions: 3D Analyst, Network Analyst, Spatial Analyst
            foreach (var c in ExtensionList)
            {
                // Extension availability is queried against the chosen product code.
                var licenseStatus = m_AoInitialize.IsExtensionCodeAvailable(productCode, c);
                if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                {
                    licenseStatus = m_AoInitialize.CheckOutExtension(c);
                }
                // An entry is true only for a successful checkout; an unavailable extension is
                // recorded as false. Repeat runs overwrite the existing keys.
                ExtensionCodes[c] = licenseStatus == esriLicenseStatus.esriLicenseCheckedOut;
            }
        }

        private static string LicenseMessage(esriLicenseStatus licenseStatus)
        {
            // Statuses not matched below map to an empty message.
            string result = "";

            if (licenseStatus == esriLicenseStatus.esriLicenseNotLicensed)
            {
                result = "当前产品未被授权!";
            }
            else if (licenseStatus == esriLicenseStatus.esriLicenseUnavailable)
            {
                result = "当前授权信息不可用!";
            }
            else if (licenseStatus == esriLicenseStatus.esriLicenseFailure)
            {
                result = "未预料到的授权错误！请联系管理员。";
            }
            else if (licenseStatus == esriLicenseStatus.esriLicenseAlreadyInitialized)
            {
                result = "授权已被初始化！请检查功能实现。";
            }
            return result;
        }

        /// <summary>
        /// Same result and exceptions as InitializeApplication.
        /// </summary>
        public static bool LoadLicense()
        {
            return InitializeApplication();
        }
    }
}
