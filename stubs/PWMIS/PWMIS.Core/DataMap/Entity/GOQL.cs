// Stand-in for PWMIS.DataMap.Entity.GOQL<T> of the PWMIS (PDF.NET SOD) ORM: an OQL over a new entity
// of type T that reads its own result list.
using System.Collections.Generic;
using PWMIS.DataProvider.Data;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 泛型实体查询表达式
    /// </summary>
    public class GOQL<T> where T : EntityBase, new()
    {
        private readonly OQL oql;

        internal GOQL(OQL oql)
        {
            this.oql = oql;
        }

        public GOQL<T> END => this;

        public GOQL<T> Select()
        {
            oql.Select();
            return this;
        }

        public List<T> ToList(AdoHelper db)
        {
            return new EntityQuery<T>(db).GetList(oql);
        }

        public T ToObject(AdoHelper db)
        {
            return new EntityQuery<T>(db).GetObject(oql);
        }
    }
}
