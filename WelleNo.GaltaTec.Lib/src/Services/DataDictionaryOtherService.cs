/*
 * Serves the DataDictionaryOther table through IDataDictionaryOther by passing each call to the
 * matching ServiceBase method (GetAll, Add, Delete or Update) and returning its result unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Api;
namespace WelleNo.GaltaTec.Lib.Services
{
    internal class DataDictionaryOtherService : ServiceBase<DataDictionaryOther>, IDataDictionaryOther
    {
        public IReadOnlyList<DataDictionaryOther> GetDataDictionarys()
        {
            // ToList materializes the query, so the caller gets a fixed snapshot.
            return GetAll().ToList();
        }


        public bool InserttDataDictionary(DataDictionaryOther newdata)
        {
            return Add(newdata);
        }

        public bool DeletetDataDictionary(DataDictionaryOther deldata)
        {
            return Delete(deldata);
        }

        public bool UpdatetDataDictionary(DataDictionaryOther updatedata)
        {
            return Update(updatedata);
        }
    }
}
