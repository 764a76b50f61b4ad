/*
 * Pairs each exchanged data service type with its table name by index. It checks the entity name
 * and that the table exists in the database.
 */
using System.Linq;
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class DataExchangeTests
    {
        [Fact]
        public void EachExchangedServiceMatchesItsTableName_AndTheShippedDatabaseHoldsIt()
        {
            using (var host = new GaltaTecHost())
            {
                var exchange = new DataExchangeHelper();
                // DataServices and ExchangeTableNames are parallel: entry i of one belongs to
                // entry i of the other.
                Assert.Equal(13, exchange.DataServices.Length);
                Assert.Equal(exchange.DataServices.Length, exchange.ExchangeTableNames.Count);
                for (int i = 0; i < exchange.DataServices.Length; i++)
                {
                    // dynamic lets the test reach the service's Table member without knowing its
                    // generic type.
                    dynamic service = host.Provider.Get(exchange.DataServices[i]);
                    // The entity is created from the service type's first generic argument, and
                    // its GetTableName is compared with the listed name.
                    var entity = (EntityBase)System.Activator.CreateInstance(exchange.DataServices[i].GetGenericArguments()[0]);
                    Assert.Equal(exchange.ExchangeTableNames[i], entity.GetTableName());
                    // The table name is passed as the failure message, so a failure shows which
                    // table is missing.
                    Assert.True((bool)service.Table.Exists(), exchange.ExchangeTableNames[i]);
                }
                Assert.Contains("Check2_Indoorgc", exchange.ExchangeTableNames);
            }
        }
    }
}
