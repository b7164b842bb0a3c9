/*
 * Checks that a saved user name and password come back from later GetInstance calls and that Reset
 * empties them, while XDG_CONFIG_HOME points at a temp folder for the test's length.
 */
using System;
using BaseModel.Authentication;
using Xunit;

namespace Tests.BaseModel
{
    public class CustomSettingsTests
    {
        [Fact]
        public void KeepsTheSavedSignInAndForgetsItOnReset()
        {
            using (var folder = new TempFolder())
            {
                var home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder.Path);
                // The finally block restores the earlier value, null included, so a failing assert
                // doesn't leave the variable pointing at a folder that the using block then
                // deletes.
                try
                {
                    var settings = CustomSettings.GetInstance();
                    settings.UserName = "engineer";
                    settings.UserPass = "secret";
                    settings.Save();
                    Assert.Equal("engineer", CustomSettings.GetInstance().UserName);
                    Assert.Equal("secret", CustomSettings.GetInstance().UserPass);

                    CustomSettings.GetInstance().Reset();
                    Assert.Equal(string.Empty, CustomSettings.GetInstance().UserName);
                    Assert.Null(new UserReader(string.Empty, string.Empty).GetUser("engineer", "secret"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
                }
            }
        }
    }
}
