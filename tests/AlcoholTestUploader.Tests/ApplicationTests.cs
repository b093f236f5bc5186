using System.Collections.Generic;
using AlcoholTestUploader.Application;
using AlcoholTestUploader.Core;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using Calroren.Common;
using Xunit;

namespace AlcoholTestUploader.Tests
{
    public class ApplicationTests
    {
        [Fact]
        public void KeysAreTranslatedThroughTheRegisteredLocalizeService()
        {
            var service = new MemoryLocalizeService();
            service.AddRange(new List<LocalizedString> { new LocalizedString("en-US", LocalizeConstString.LoginTitle, "Log in") });
            SampleInjectorContainerManager.Container.RegisterInstance<ILocalizeService>(service);

            Assert.Equal("Log in", LocalizeConstString.LoginTitle.ToLocalizeString());
            Assert.Equal("[UnknownKey]", "UnknownKey".ToLocalizeString());
        }

        [Fact]
        public void OnlyTheUsersPasswordLogsIn()
        {
            var usersManager = new UsersManager();

            // The password is the LoginPassword setting (654321 in this project's App.config).
            Assert.True(usersManager.CheckLogin("654321"));
            Assert.False(usersManager.CheckLogin("admin"));
            Assert.False(usersManager.CheckLogin("888888"));
        }
    }
}
