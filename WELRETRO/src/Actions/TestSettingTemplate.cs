using System;

namespace WELRETRO.Actions
{
    /// <summary>
    /// The test settings file that an unfolded solution runs its tests with.
    /// </summary>
    public class TestSettingTemplate
    {
        /// <summary>
        /// Gives the text of a plain local.testsettings file.
        /// </summary>
        public virtual string TransformText()
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
                "<TestSettings name=\"Local\" id=\"" + Guid.NewGuid() + "\" xmlns=\"http://microsoft.com/schemas/VisualStudio/TeamTest/2010\">\r\n" +
                "  <Description>These are default test settings for a local test run.</Description>\r\n" +
                "  <Deployment enabled=\"false\" />\r\n" +
                "  <Execution>\r\n" +
                "    <TestTypeSpecific />\r\n" +
                "    <AgentRule name=\"Execution Agents\">\r\n" +
                "    </AgentRule>\r\n" +
                "  </Execution>\r\n" +
                "</TestSettings>";
        }
    }
}
