/*
 * Feature flags read from a setting list; each flag stays false whenever GetBoolOrNull yields null
 * for its key.
 */
using RalneNix.Core;
using System;
using System.Collections.Generic;

namespace RalneNix.Models;

public class SiteSettings
{
    public bool ProfileSelectorEnabled { get; private set; } = false;
    public bool ResponsiblePartyEnabled { get; private set; } = false;

    public SiteSettings() { }

    public SiteSettings(IList<Setting> settingList)
    {
        if (settingList == null)
        {
            // A null list throws at once, so a caller cannot end up with both flags silently left
            // off.
            throw new ArgumentNullException();
        }

        ProfileSelectorEnabled = settingList.GetBoolOrNull("EnableProfileSelector") ?? this.ProfileSelectorEnabled;
        ResponsiblePartyEnabled = settingList.GetBoolOrNull("EnableResponsibleParty") ?? this.ResponsiblePartyEnabled;
    }
}
