/*
 * Declares a service over DataDictionarySurveyMethods records, adding list, insert, delete and
 * update methods to the operations inherited from IService.
 */
using WelleNo.GaltaTec.Lib.DbModels;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Api
{
    public interface IDataDictionarySurveyMethods : IService<DataDictionarySurveyMethods>
    {

        IReadOnlyList<DataDictionarySurveyMethods> GetDataDictionarys();

        bool InserttDataDictionary(DataDictionarySurveyMethods newdata);

        bool DeletetDataDictionary(DataDictionarySurveyMethods deldata);

        bool UpdatetDataDictionary(DataDictionarySurveyMethods updatedata);
      
    }
}
