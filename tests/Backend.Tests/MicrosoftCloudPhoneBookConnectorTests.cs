/*
 * Copies the 006 plug-in's build output into a temporary plug-ins folder. It checks that
 * PluginManager loads exactly one plug-in there, finds it by its id as a phone book connector, and
 * sees only HasGetList and HasSettingsDialog among its capabilities. The folder is deleted
 * afterwards.
 */
using PluginBase;
using Xunit;

namespace Backend.Tests
{
    public class MicrosoftCloudPhoneBookConnectorTests
    {
        [Fact]
        public void LoadPluginsFindsItWithItsIdAndPhonebookCapabilities()
        {
            var plugins = PluginFolder.Create("006_MicrosoftCloudPhoneBookConnector");
            try
            {
                var manager = new PluginManager("Test", "Test");

                Assert.Equal(1, manager.LoadPlugins(plugins));
                var info = manager.GetPlugin("54D65F76-F7D2-4810-B9D1-4604B70F2B84");
                Assert.Equal(Plugin.PluginType.PhoneBookConnector, info.Type);
                Assert.Equal(PhoneBookConnectorCaps.HasGetList | PhoneBookConnectorCaps.HasSettingsDialog, (PhoneBookConnectorCaps)info.Capabilities);
            }
            finally
            {
                Directory.Delete(plugins, true);
            }
        }
    }
}
