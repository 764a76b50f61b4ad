/*
 * Serves the DataDictionarySurveyMethods table through IDataDictionarySurveyMethods by forwarding
 * each call to ServiceBase's GetAll, Add, Update or Delete and returning its result unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Api;
namespace WelleNo.GaltaTec.Lib.Services
{
    internal class DataDictionarySurveyMethodsService : ServiceBase<DataDictionarySurveyMethods>, IDataDictionarySurveyMethods
    {
        /// <summary>
        /// This is an explicit interface implementation, so unlike the other methods it can be
        /// called only through an IDataDictionarySurveyMethods reference.
        /// </summary>
        IReadOnlyList<DataDictionarySurveyMethods> IDataDictionarySurveyMethods.GetDataDictionarys()
        {
            return GetAll().ToList();
        }

        public bool InserttDataDictionary(DataDictionarySurveyMethods newdata)
        {
            return Add(newdata);
        }

        public bool UpdatetDataDictionary(DataDictionarySurveyMethods updatedata)
        {
            return Update(updatedata);
        }

        public bool DeletetDataDictionary(DataDictionarySurveyMethods deldata)
        {
            return Delete(deldata);
        }
    }
}
