/*
 * An empty, obsolete service whose every member comes from ServiceBase<SampleProcessing>.
 */
using System;
using WelleNo.GaltaTec.Lib.Api;
using PWMIS.DataProvider.Data;
using WelleNo.Utility.Db;
using PWMIS.DataMap.Entity;
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Services
{
    [Obsolete]
    class CheckGeocheprocessService: ServiceBase<SampleProcessing>, ISampleProcessing
    {
    }
}
