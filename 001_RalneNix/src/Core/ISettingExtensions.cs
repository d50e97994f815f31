using RalneNix.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneNix.Core
{
    public static class ISettingExtensions
    {
        /// <summary>
        /// Attempts to get the first setting found in the list with 
        /// the specified name and parses its value into a boolean.
        /// Returns null if name not found or parsing failed.
        /// </summary>
        public static bool? GetBoolOrNull(this IEnumerable<ISetting> settingList, string settingName)
        {
            ISetting setting = settingList.GetSettingOrNull(settingName);
            if (setting == null)
            {
                return null;
            }

            // Boolean.TryParse accepts only "true" or "false", ignoring case and surrounding
            // spaces; "1", "yes" or a null value give null rather than false.
            if (!Boolean.TryParse(setting.Value, out bool value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Attempts to get the first setting found in the list with 
        /// the specified name and gets its string value.
        /// Returns null if name not found.
        /// </summary>
        public static string GetStringOrNull(this IEnumerable<ISetting> settingList, string settingName)
        {
            // Unlike the bool and Guid readers, an empty or blank value comes back as is; null
            // means only that the setting is missing or its value is null.
            return settingList.GetSettingOrNull(settingName)?.Value;
        }

        /// <summary>
        /// Attempts to get the first setting found in the list with 
        /// the specified name and parses its value into a Guid.
        /// Returns null if name not found or parsing failed.
        /// </summary>
        public static Guid? GetGuidOrNull(this IEnumerable<ISetting> settingList, string settingName)
        {
            ISetting setting = settingList.GetSettingOrNull(settingName);
            if (setting == null)
            {
                return null;
            }

            if (!Guid.TryParse(setting.Value, out Guid value))
            {
                return null;
            }

            return value;
        }

        static ISetting GetSettingOrNull(this IEnumerable<ISetting> settingList, string settingName)
        {
            // A null list counts as a missing setting, so every public reader returns null instead
            // of throwing.
            if (settingList == null)
            {
                return null;
            }

            // Names match exactly and case-sensitively; with duplicates the first in list order
            // wins.
            return settingList.FirstOrDefault(x => x.Name == settingName);
        }
    }
}
