/*
 * Service contract for DataDictionaryOther rows. Besides the IService members, it lists all rows
 * and inserts, deletes or updates one, each reporting success as a bool.
 */
using WelleNo.GaltaTec.Lib.DbModels;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Api
{
    public interface IDataDictionaryOther : IService<DataDictionaryOther>
    {
        IReadOnlyList<DataDictionaryOther> GetDataDictionarys();
        bool InserttDataDictionary(DataDictionaryOther newdata);
        bool DeletetDataDictionary(DataDictionaryOther deldata);
        bool UpdatetDataDictionary(DataDictionaryOther updatedata);
    }
}
