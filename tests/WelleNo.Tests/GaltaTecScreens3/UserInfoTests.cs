using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    public class UserInfoTests
    {
        /// <summary>
        /// The user window confirms a user when every field of the form is filled: the id (given on
        /// adding, after the check) and the team (given by the teams window) are not on the form.
        /// </summary>
        [Fact]
        public void UserAsTheFormFillsItPasses_AnEmptyFieldIsReported()
        {
            var user = new UserInfo
            {
                UserName = "ann", PhoneNumber = "13800000000", UserRole = "采样员", Gender = "女", Affiliation = "一队",
                LoginName = "ann", Password = "123456", Email = "ann@example.org", Weixin = "ann01",
            };
            Assert.True(DataValidationUtility.Validate(user).IsValid);

            user.PhoneNumber = "";
            var result = DataValidationUtility.Validate(user);
            Assert.False(result.IsValid);
            Assert.Equal(new[] { "PhoneNumber" }, result.Errors);
        }
    }
}
