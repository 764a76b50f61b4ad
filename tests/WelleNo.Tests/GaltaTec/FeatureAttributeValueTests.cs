/*
 * Each time Value is set, KeyValueModel raises its static OnValueChangeEvent, with changed true
 * only when the new value differs from the old one by value. A second boxed 5, or a string equal
 * to the built one, reports no change. The handler is removed in finally because the event is
 * static and outlives the test.
 */
using System.Collections.Generic;
using WelleNo.GaltaTec.Lib.Models;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class FeatureAttributeValueTests
    {
        [Fact]
        public void AnEqualValueInAnotherBoxIsNoChange()
        {
            var changes = new List<bool>();
            KeyValueModel.ValueChangeDelegate handler = (changed, field, value) => changes.Add(changed);
            KeyValueModel.OnValueChangeEvent += handler;
            try
            {
                var item = new KeyValueModel { Property = "depth" };
                item.Value = 5;
                item.Value = 5;
                // This builds a separate string instance equal to "aa", so the following
                // assignment of the literal shows that equal strings compare by value.
                item.Value = new string('a', 2);
                item.Value = "aa";
                Assert.Equal(new[] { true, false, true, false }, changes);
            }
            finally
            {
                KeyValueModel.OnValueChangeEvent -= handler;
            }
        }
    }
}
