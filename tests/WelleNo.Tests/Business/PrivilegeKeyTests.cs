using System.Collections.Generic;
using WelleNo.Business;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Middleware;
using WelleNo.Plugin.Models;
using WelleNo.Tests.Plugin;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class PrivilegeKeyTests
    {
        /// <summary>A ribbon item as the middleware reads it: its Tag is its layout entry.</summary>
        public class Item { public object Tag { get; set; } }

        [Fact]
        public void AnItemPermittedUnderItsCutKeyOpens()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            // Resolved first: the WPF pages AddUserIdentity registers can't be looked at under Mono.
            var engine = new PluginProvider(plugins).Get<MiddlewareEngine>();
            plugins.AddUserIdentity("地球化学采样", "GeoChem");
            SystemLoader.CurrentUser = new SysUserinfo { Id = "u1" };
            // The key as the role-permission page stores it: "Id#Description" cut at 35 bytes.
            typeof(SystemLoader).GetProperty(nameof(SystemLoader.CurrentUserAuthorizeinfo)).SetValue(null,
                new[] { new SysAuthorizeinfo { Authname = "操作", Authrelid = "SampleProcessingManagement#加工" } });
            try
            {
                var opened = new List<string>();
                engine.Build(c => opened.Add("opened"))
                    .Invoke(new Item { Tag = new ControlItem { Id = "SampleProcessingManagement", Description = "加工管理" } });
                Assert.Equal(new[] { "opened" }, opened);
            }
            finally
            {
                SystemLoader.CurrentUser = null;
                typeof(SystemLoader).GetProperty(nameof(SystemLoader.CurrentUserAuthorizeinfo)).SetValue(null, null);
            }
        }
    }
}
