/*
 * Checks a password and returns a three-state nullable result.
 */
namespace AlcoholTestUploader.Core.Interfaces
{
    public interface IUsersManager
    {
        bool? CheckLogin(string password);
    }
}
