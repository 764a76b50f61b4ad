using System.Globalization;
using System.Linq;
using System.Threading;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens2
{
    public class ChangeTypePriorityTests
    {
        /// <summary>
        /// Storing approved changes (mutual inspection's Storage, change review's Sampling; both view
        /// models hold their WPF page and can't load under Mono) picks the one type of a row's
        /// ';'-joined change types that decides the task status, as they call the comparer: abandoned
        /// before abolished, new point, move, medium change and others, with the type names of the
        /// screens' lists in either language.
        /// </summary>
        [Theory]
        [InlineData("zh-CN", "其他;介质变更;移点;增点;废点;弃点", "弃点;废点;增点;移点;介质变更;其他")]
        [InlineData("en-US", "Others;Media Change;Movement;New point;Abolished;Abandoned", "Abandoned;Abolished;New point;Movement;Media Change;Others")]
        public void TheDecidingTypeIsTheFirstByPriority(string culture, string types, string byPriority)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                var comparer = new ChangeTypePriorityUtility();
                Assert.Equal(byPriority, string.Join(";", types.Split(';').OrderBy(p => p, comparer)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = current;
            }
        }
    }
}
