using System;
using System.IO;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.GaltaTec;
using WelleNo.Tests.GaltaTecScreens2;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    [Collection("DbHelper.DbInfo")]
    public class DataTransmissionTests
    {
        /// <summary>
        /// The transmission page, as the container builds its view model, offers the tablet addresses
        /// that its connect command last saved to Configs\Ips.txt (comma-separated, newest first).
        /// (Connecting and listing go on to the message windows, WPF.)
        /// </summary>
        [Fact]
        public void OffersTheAddressesSavedLastTime()
        {
            var configs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");
            var made = !Directory.Exists(configs);
            var file = Path.Combine(configs, "Ips.txt");
            Directory.CreateDirectory(configs);
            File.WriteAllText(file, "127.0.0.1,localhost");
            try
            {
                using (var host = new GaltaTecHost())
                {
                    var vm = new DataTransmissionViewModel(new KeyLocalization(), host.Get<IProjectManagement>());
                    Assert.Equal(new[] { "127.0.0.1", "localhost" }, vm.Ips);
                }
            }
            finally
            {
                File.Delete(file);
                if (made) Directory.Delete(configs, true);
            }
        }
    }
}
