// Stand-in for PWMIS.DataMap.Entity.EntityContainer of the PWMIS (PDF.NET SOD) ORM: runs an OQL and
// maps each result row onto a new entity of the asked type, column by column.
using System.Collections.Generic;
using PWMIS.DataProvider.Data;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 实体数据容器
    /// </summary>
    public class EntityContainer
    {
        private readonly OQL oql;
        private readonly AdoHelper db;

        public EntityContainer(OQL oql, AdoHelper db)
        {
            this.oql = oql;
            this.db = db;
        }

        public IEnumerable<T> Map<T>() where T : EntityBase, new()
        {
            return new EntityQuery<T>(db).GetList(oql);
        }
    }
}
