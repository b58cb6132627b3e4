/*
 * Reads every public static string property of FormResource through reflection and checks that
 * each yields text. It then spot-checks one button caption, one message and one image resource.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using Briraria.LockAdaptor.Windows_Form;
using Xunit;

namespace Security.Tests
{
    public class FormResourceTests
    {
        [Fact]
        public void EveryFormResourcePropertyReturnsItsValue()
        {
            var properties = typeof(FormResource).GetProperties(BindingFlags.Public | BindingFlags.Static)
                                                 .Where(property => property.PropertyType == typeof(string)).ToList();
            // Pins the count at 45, so adding or removing a string resource fails here until this
            // number changes.
            Assert.Equal(45, properties.Count);
            foreach (var property in properties)
            {
                // Static properties take null as the target.
                var value = (string)property.GetValue(null);
                // The designer gives these two as empty text.
                if (property.Name == "ActivationTypeText" || property.Name == "UpdatingTypeText")
                    Assert.Equal(string.Empty, value);
                else
                    Assert.False(string.IsNullOrEmpty(value), property.Name);
            }
            Assert.Equal("تائید", FormResource.OKStr);
            Assert.Contains("\"default\"", FormResource.Msg_InputFileName);
            Assert.IsType<Bitmap>(FormResource.backImg);
        }
    }
}
