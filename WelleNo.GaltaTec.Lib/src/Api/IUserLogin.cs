/*
 * Declares a check of a name and password that yields a SysUserinfo.
 */
using WelleNo.DbModels;

namespace WelleNo.GaltaTec.Lib.Api
{
    public interface IUserLogin
    {
       SysUserinfo LoginValidation(string name, string passwd);
    }
}
