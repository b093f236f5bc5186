/*
 * Defines the lookup that turns a key string into localized text.
 */
namespace AlcoholTestUploader.Core.Interfaces
{
    public interface ILocalizeService
    {
        string GetLocalizeString(string sourceString);
    }
}
