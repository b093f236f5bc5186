using System.Configuration;
using AlcoholTestUploader.Core.Interfaces;

namespace AlcoholTestUploader.Application
{
    public class UsersManager : IUsersManager
    {
        public bool? CheckLogin(string password)
        {
            // Compares to the LoginPassword setting of the program's configuration and never
            // returns null, even though the return type allows it.
            return password == ConfigurationManager.AppSettings["LoginPassword"];
        }
    }
}
