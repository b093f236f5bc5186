/*
 * Looks up display text for a key in the current thread's culture. It searches a list of localized
 * strings loaded from AlcoholTestUploaderContext once, when the service is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTestUploader.Application
{
    public class LocalizeService : ILocalizeService
    {
        private readonly List<LocalizedString> _localizedStrings;
        public LocalizeService()
        {
            // The list is a one-time snapshot, so rows added afterwards are not seen by this
            // instance.
            _localizedStrings = new AlcoholTestUploaderContext().LocalizedStrings.ToList();
        }

        public string GetLocalizeString(string sourceString)
        {
            var cultureInfoName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            // Matching needs the exact culture name, so an entry for "en" does not serve "en-US".
            var result = _localizedStrings.FirstOrDefault(item => item.CultureInfoString == cultureInfoName && item.Name == sourceString);
            // A missing entry or a null Value returns the key in brackets, e.g. "Save" becomes
            // "[Save]".
            if (result == null || result.Value == null)
                return "[" + sourceString + "]";
            else
                return result.Value;
        }
    }
}
