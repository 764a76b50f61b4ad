using Xunit;
namespace WelleNo.Tests.Smoke { public class SmokeTests { [Fact] public void Runs() => Assert.True(true); } }
