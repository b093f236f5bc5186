/*
 * Builds the list of device models a user may pick, each paired with a display label, and provides
 * two ResourceDictionary lookups that return a value only when it has the expected type.
 * GetProtocolTypeNameValues filters every ProtocolType value through GetBool on the application's
 * resources, then labels each kept value with a string resource. It reads
 * Application.Current.Resources, so it expects a running WPF application whose resources are
 * already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Calroren.Common.Extensions;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTestUploader.Core.Models
{
    public static class EnumHelper
    {
        /// <summary>
        /// This lists the models enabled by the boolean resources "ShowModelN". Each entry is
        /// labelled by the resource named by its Description. A missing label appears as
        /// "[Model1Description]".
        /// </summary>
        public static List<KeyValuePair<string, ProtocolType>> GetProtocolTypeNameValues()
        {
            // Enum.GetValues returns the values sorted by their underlying numbers, so the list
            // follows the enum's numeric order, whatever order the resources are declared in.
            return Enum.GetValues(typeof(ProtocolType)).OfType<ProtocolType>().Where(item =>
                                                                                  {
                                                                                      switch (item)
                                                                                      {
                                                                                          // Each model reads the flag with its own number, for
                                                                                          // example Model3 reads "ShowModel3". A new model
                                                                                          // needs its own case here, or the default below
                                                                                          // hides it.
                                                                                          case ProtocolType.Model1:
                                                                                              return Application.Current.Resources.GetBool("ShowModel1");
                                                                                          case ProtocolType.Model2:
                                                                                              return Application.Current.Resources.GetBool("ShowModel2");
                                                                                          case ProtocolType.Model3:
                                                                                              return Application.Current.Resources.GetBool("ShowModel3");
                                                                                          case ProtocolType.Model4:
                                                                                              return Application.Current.Resources.GetBool("ShowModel4");
                                                                                          case ProtocolType.Model5:
                                                                                              return Application.Current.Resources.GetBool("ShowModel5");
                                                                                          case ProtocolType.Model6:
                                                                                              return Application.Current.Resources.GetBool("ShowModel6");
                                                                                          // A ProtocolType value outside Model1 to Model6 is
                                                                                          // always left out, even if a matching "ShowModelN"
                                                                                          // resource exists.
                                                                                          default:
                                                                                              return false;
                                                                                      }
                                                                                  }).Select(item => new KeyValuePair<string, ProtocolType>(((string) Application.Current.Resources[item.GetEnumDescription()]) ?? "[" + item.GetEnumDescription() + "]", item)).ToList();
        }

        /// <summary>
        /// Returns false for a null dictionary, a missing key, or a value that is not a bool.
        /// </summary>
        public static bool GetBool(this ResourceDictionary dictionary,string key)
        {
            if (dictionary == null)
            {
                return false;
            }
            // Checking Contains first means the indexer is only used for keys that the dictionary
            // holds.
            if (dictionary.Contains(key))
            {
                var item = dictionary[key];
                // The type check does not convert text, so a resource stored as the string "True"
                // reads as false.
                if (item is bool)
                {
                    return (bool) item;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for a null dictionary, a missing key, or a value that is not a
        /// string.
        /// </summary>
        public static string GetString(this ResourceDictionary dictionary, string key)
        {
            // A null dictionary gives the same empty result as a missing key, so callers cannot
            // tell the two cases apart.
            if (dictionary == null)
            {
                return string.Empty;
            }
            if (dictionary.Contains(key))
            {
                var item = dictionary[key];
                // A key that maps to null fails this type check, so it also returns the empty
                // string rather than null.
                if (item is string)
                {
                    return (string)item;
                }
            }
            return string.Empty;
        }
    }
}
