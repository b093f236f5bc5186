using AlcoholTestUploader.Core.Interfaces;

namespace AlcoholTestUploader.Application
{
    public class UsersManager : IUsersManager
    {
        public bool? CheckLogin(string password)
        {
            // Compares to a fixed literal and never returns null, even though the return type
            // allows it.
            return password == "admin";
        }
    }
}
