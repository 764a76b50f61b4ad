/*
 * Queries users, organizations and the links between them with PDF.NET OQL through DbHelper, each
 * on the thread pool via Task.Run. Every query skips rows whose Status is 4. The organization id
 * "#" stands for all organizations and is never queried as a row; instead it is answered with a
 * built-in record. CreateOrganIdAsync builds a child id by appending four digits to its parent's
 * id.
 */
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Db;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WelleNo.Business.Service
{
    /// <summary>
    /// 用户管理逻辑类
    /// </summary>
    public static class UserManagement
    {
        #region 用户，机构相关数据库操作
        /// <summary>
        /// 查询全部用户(异步操作)
        /// </summary>
        /// <returns></returns>
        public static async Task<IReadOnlyList<SysUserinfo>> GetUserInfoAsync()
        {
            return await Task.Run(() =>
            {
                var userInfo = new SysUserinfo();
                var oql = OQL.From(userInfo)
                    .Select()
                    .Where(p => p.Property(userInfo.Status) != 4)
                    .END;
                return DbHelper.QueryList<SysUserinfo>(oql);
            });
        }
        /// <summary>
        /// 根据用户Id查询用户（异步操作）
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static async Task<SysUserinfo> GetUserInfoAsync(string userId)
        {
            // A null or empty id returns null at once, without starting a task or querying.
            if (string.IsNullOrEmpty(userId))
                return null;
            return await Task.Run(() =>
            {
                var userInfo = new SysUserinfo();
                var oql = OQL.From(userInfo)
                    .Select()
                    .Where(p => p.Property(userInfo.Id) == userId)
                    .END;
                return DbHelper.QueryObject<SysUserinfo>(oql);
            });
        }
        /// <summary>
        /// 查询有效的机构信息(异步操作)
        /// </summary>
        /// <returns></returns>
        public static async Task<IReadOnlyList<SysOrganinfo>> GetOrganinfoAsync()
        {
            return await Task.Run(() =>
             {
                 var organInfo = new SysOrganinfo();
                 var oql = OQL.From(organInfo)
                     .Select()
                     .Where(p => p.Property(organInfo.Status) != 4)
                     .END;
                 // Sorting by id length and then by id puts every shorter id first, giving the
                 // order "0001", "0002", "00010001".
                 var organInfos = DbHelper.QueryList<SysOrganinfo>(oql)
                    .OrderBy(p => p.Id.Length)
                    .ThenBy(p => p.Id);
                 var list = organInfos.ToList();
                 // The "#" entry is added at index 0 in memory only, with Organtype 9999 and
                 // Sortvalue 0, the same values the other "#" paths in this class build.
                 list.Insert(0, new SysOrganinfo
                 {
                     Id = "#",
                     Organname = "所有机构",
                     Sortvalue = 0,
                     Organtype = 9999,
                     Status = 1
                 });
                 return list;
             });
        }
        /// <summary>
        /// 指定用户关联的机构信息(异步操作)
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="type">查询的类型</param>
        /// <returns></returns>
        public static async Task<IReadOnlyList<SysOrganinfo>> GetUserOrganinfoAsync(string userId, int type = 0)
        {
            return await Task.Run(() =>
                {
                    var useOrganinfo = new RelOrganUser();
                    var organInfo = new SysOrganinfo();
                    // A type of 0 matches links of any Type, and any other value must equal the
                    // link's Type.
                    var oql = type == 0
                        ? OQL.From(useOrganinfo)
                            .Select()
                            .Where(p => p.Property(useOrganinfo.Userid) == userId)
                            .END
                        : OQL.From(useOrganinfo)
                            .Select()
                            .Where(p => p.Property(useOrganinfo.Userid) == userId &
                                        p.Property(useOrganinfo.Type) == type)
                            .END;
                    var organIds = DbHelper.QueryList<RelOrganUser>(oql).ToList();
                    var organInfos = new List<SysOrganinfo>();
                    // Links are resolved in the order returned, with one organization query per
                    // link. A "#" link yields the built-in record, and a link whose organization
                    // is missing or has Status 4 is dropped.
                    foreach (var item in organIds)
                    {
                        if (item.Organid == "#")
                        {
                            organInfos.Add(new SysOrganinfo
                            {
                                Id = "#",
                                Organname = "所有机构",
                                Sortvalue = 0,
                                Organtype = 9999,
                                Status = 1
                            });
                        }
                        else
                        {
                            oql = OQL.From(organInfo)
                                .Select()
                                .Where(p => p.Property(organInfo.Id) == item.Organid &
                                            p.Property(organInfo.Status) != 4)
                                .END;
                            var info = DbHelper.QueryObject<SysOrganinfo>(oql);
                            if (info != null)
                                organInfos.Add(info);
                        }
                    }
                    return organInfos;
                });
        }
        /// <summary>
        /// 查询指定机构的人员信息(异步操作)
        /// </summary>
        /// <param name="organId"></param>
        /// <returns></returns>
        public static async Task<IReadOnlyList<SysUserinfo>> GetOrganUsersAsync(string organId)
        {
            // Walks the organization tree breadth first from organId, following Parentid down
            // through every child whose Status is not 4, and collects the active users linked to
            // each visited organization. A user linked to two visited organizations is added
            // twice.
            return await Task.Run(() =>
            {
                var list = new List<SysUserinfo>();
                var queue = new Queue<string>();
                var useOrgan = new RelOrganUser();
                var userInfo = new SysUserinfo();
                var organInfo = new SysOrganinfo();
                OQL oql = null;
                queue.Enqueue(organId);
                while (queue.Count > 0)
                {
                    // The same organId variable is reused for the current node, so each query
                    // below filters on the organization just taken from the queue.
                    organId = queue.Dequeue();
                    oql = OQL.From(useOrgan)
                        .Select()
                        .Where(p => p.Property(useOrgan.Organid) == organId)
                        .END;
                    foreach (var item in DbHelper.QueryList<RelOrganUser>(oql))
                    {
                        oql = OQL.From(userInfo)
                            .Select()
                            .Where(p => p.Property(userInfo.Id) == item.Userid &
                                        p.Property(userInfo.Status) != 4)
                            .END;
                        var model = DbHelper.QueryObject<SysUserinfo>(oql);
                        if (model != null)
                            list.Add(model);
                    }
                    // Children are queued after this organization's users are read, so users of
                    // higher levels come before those of deeper ones in the result.
                    oql = OQL.From(organInfo)
                        .Select()
                        .Where(p => p.Property(organInfo.Parentid) == organId &
                                    p.Property(organInfo.Status) != 4)
                        .END;
                    foreach (var item in DbHelper.QueryList<SysOrganinfo>(oql))
                    {
                        queue.Enqueue(item.Id);
                    }
                }
                return list;
            });
        }
        /// <summary>
        /// 根据机构Id查询机构信息(异步操作)
        /// </summary>
        /// <param name="organId"></param>
        /// <returns></returns>
        public static async Task<SysOrganinfo> GetOrganinfoAsync(string organId)
        {
            // The "#" id short-circuits to the built-in all-organizations record with no database
            // access.
            if (organId == "#")
                return new SysOrganinfo
                {
                    Id = "#",
                    Organname = "所有机构",
                    Sortvalue = 0,
                    Organtype = 9999,
                    Status = 1
                };
            return await Task.Run(() =>
            {
                var info = new SysOrganinfo();
                var oql = OQL.From(info)
                    .Select()
                    .Where(p => p.Property(info.Status) != 4 &
                                p.Property(info.Id) == organId)
                    .END;
                return DbHelper.QueryObject<SysOrganinfo>(oql);
            });
        }
        /// <summary>
        /// 指定父节点新建其子级节点Id
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public static async Task<string> CreateOrganIdAsync(string parentId)
        {
            return await Task.Run(() =>
            {
                // A parent of "#" means the top level, whose ids have no prefix, so top-level ids
                // are just four digits.
                if (parentId == "#")
                    parentId = "";
                var info = new SysOrganinfo();
                var oql = OQL.From(info)
                    .Select()
                    .Where(p => p.Property(info.Status) != 4)
                    .END;
                var orgainInfos = DbHelper.QueryList<SysOrganinfo>(oql)
                    .OrderBy(p => p.Id.Length)
                    .ThenBy(p => p.Id)
                    .ToList();
                // Siblings are ids exactly four characters longer than the parent that start with
                // it. Descending string order picks the largest, which is also the numerically
                // largest while every suffix has four digits.
                var parentOrgan = orgainInfos.Where(p => p.Id.Length == parentId.Length + 4 && p.Id.StartsWith(parentId))
                    .OrderByDescending(p => p.Id).FirstOrDefault();
                // With no child yet, the first id is the parent id plus "0001".
                if (parentOrgan == null)
                    return parentId + "0001";
                // The first run of digits in the sibling's suffix is parsed and increased by one:
                // for parent "0003" with largest child "00030007", the suffix "0007" gives 8.
                var resultStr = (int.Parse((Regex.Match(parentOrgan.Id.Substring(parentId.Length), @"[0-9]{1,}").Value)) + 1).ToString();
                // One zero is prepended per missing digit, so 8 becomes "0008" and the result is
                // "00030008". Past 9999 the suffix has five digits, the count goes negative and
                // Enumerable.Range throws ArgumentOutOfRangeException.
                Enumerable.Range(0, 4 - resultStr.Length).ForEach(p => { resultStr = "0" + resultStr; });
                return parentId + resultStr;
            });
        }
        #endregion
    }
}
