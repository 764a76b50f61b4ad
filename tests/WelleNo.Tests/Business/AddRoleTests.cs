/*
 * Drives the add-role view model against a temp database. A new role starts disabled. The page's
 * converter maps a ticked box to status 1. Chosen organisations are saved as effect-range rows of
 * type "0".
 */
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.ViewModel;
using WelleNo.DbModels;
using Xunit;

namespace WelleNo.Tests.Business
{
    /// <summary>
    /// Tests in the "DbHelper.DbInfo" collection run one after another, because each one points the
    /// static DbHelper.DbInfo at its own database.
    /// </summary>
    [Collection("DbHelper.DbInfo")]
    public class AddRoleTests
    {
        [Fact]
        public void ANewRoleIsSavedDisabled_TheEnableBoxWritesAStatusTheRoleTakes()
        {
            using (new BusinessDb())
            {
                // The current user is set for the save and cleared in finally, so later tests
                // start without one.
                SystemLoader.CurrentUser = new SysUserinfo { Id = "u1" };
                try
                {
                    // The page's DataContext and its 启用 box's converter.
                    var vm = new AddRoleViewModel();
                    // The converter type is not public, so it is fetched by name from the business
                    // assembly and built with CreateInstance's nonPublic flag.
                    var box = (IValueConverter)System.Activator.CreateInstance(typeof(RoleModel).Assembly.GetType("WelleNo.Business.View.RoleStatusToBoolConverter"), true);
                    Assert.False((bool)box.Convert(vm.Role.RoleStatus, typeof(bool?), null, CultureInfo.CurrentCulture));

                    vm.Role.RoleName = "巡检";
                    vm.SaveCommand.Execute(new System.Windows.Window());
                    // The saved role is found by the lookups the members' roles go through.
                    BusinessDb.WaitFor(() => PrivilegeManagement.GetRoleInfoAsync(vm.Role.Roleinfo.Id).Result != null);

                    // Ticking the box: the binding writes the converter's value into RoleStatus as it is.
                    typeof(RoleModel).GetProperty(nameof(RoleModel.RoleStatus)).SetValue(vm.Role, box.ConvertBack(true, typeof(string), null, CultureInfo.CurrentCulture));
                    // The value from ConvertBack(true), written through the property setter, must
                    // leave the underlying Roleinfo.Status at 1.
                    Assert.Equal(1, vm.Role.Roleinfo.Status);
                }
                finally
                {
                    SystemLoader.CurrentUser = null;
                }
            }
        }

        [Fact]
        public void ANewRoleWithChosenOrgans_StoresTheirRangeRowsAsOrganType()
        {
            using (new BusinessDb())
            {
                SystemLoader.CurrentUser = new SysUserinfo { Id = "u1" };
                try
                {
                    SystemLoader.LoadAsync("地球化学采样", "GeoChem").Wait();
                    var vm = new AddRoleViewModel();
                    vm.Role.RoleName = "巡检";
                    // "0001" already exists in the shipped schema, so the range row refers to a
                    // real organisation.
                    vm.Organs = new[] { new OrganModel { OrganInfo = new SysOrganinfo { Id = "0001" } } };
                    vm.SaveCommand.Execute(new System.Windows.Window());
                    // The rows are written asynchronously, so the test polls until exactly one
                    // exists and only then reads its type.
                    BusinessDb.WaitFor(() => PrivilegeManagement.GetRoleEffectRangeAsync(vm.Role.Id).Result.Count == 1);
                    Assert.Equal("0", PrivilegeManagement.GetRoleEffectRangeAsync(vm.Role.Id).Result.Single().Type);
                }
                finally
                {
                    SystemLoader.CurrentUser = null;
                }
            }
        }
    }
}
