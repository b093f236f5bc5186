/*
 * Serves localized text from an in-memory list that starts empty and is filled only through
 * AddRange. It always answers for the fixed culture en-US, whatever the thread's culture.
 */
using System.Collections.Generic;
using System.Linq;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTestUploader.Application
{
    public class MemoryLocalizeService : ILocalizeService
    {
        private readonly List<LocalizedString> _localizedStrings = new List<LocalizedString>();
        public MemoryLocalizeService()
        {
           
        }

        public string GetLocalizeString(string sourceString)
        {
            // Entries stored under any other culture name are kept but never matched.
            var cultureInfoName = "en-US";
            var result = _localizedStrings.FirstOrDefault(item => item.CultureInfoString == cultureInfoName && item.Name == sourceString);
            // Before any AddRange call, every key comes back in brackets, e.g. "Title" as
            // "[Title]".
            if (result == null || result.Value == null)
                return "[" + sourceString + "]";
            else
                return result.Value;
        }

        /// <summary>
        /// Appends without removing duplicates, and lookup takes the first match, so an earlier
        /// entry with the same name and culture wins over a later one.
        /// </summary>
        public void AddRange(List<LocalizedString> localizedStrings)
        {
            _localizedStrings.AddRange(localizedStrings);
        }
    }
}
