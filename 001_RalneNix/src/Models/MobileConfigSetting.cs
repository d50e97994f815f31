/*
 * App-level configuration setting that implements ISetting by mapping Name and Value onto
 * SettingKey and SettingValue, so both pairs read and write the same storage. The constants are
 * setting keys, and their trailing comments give the value type each one carries.
 */
using System;

namespace RalneNix.Models;

public class MobileConfigSetting : RalneNix.Models.ISetting
{
    public const string EnableMobileX = "EnableMobileX";
    public const string EnableBiometricLogin = "EnableBiometricLogin";
    public const string ExrProcessId = "ExrProcessId";
    public const string LanguageEnableEnglish = "LanguageEnableEnglish"; // Boolean
    public const string LanguageLabelEnglish = "LanguageLabelEnglish"; // String
    public const string LanguageEnableSpanish = "LanguageEnableSpanish"; // Boolean
    public const string LanguageLabelSpanish = "LanguageLabelSpanish"; // String

    public long Id { get; set; }

    public long AppId { get; set; }

    public string SettingKey { get; set; } = default!;

    public string? SettingValue { get; set; }

    public DateTime AddDateTime { get; set; }

    public DateTime ModDateTime { get; set; }

    public string Name
    {
        get => SettingKey;
        set => SettingKey = value;
    }

    public string Value
    {
        get => SettingValue;
        set => SettingValue = value;
    }

    /// <summary>
    /// Id, AppId and both timestamps keep their defaults, zero and DateTime.MinValue, until they
    /// are set separately.
    /// </summary>
    public MobileConfigSetting(string key, string value)
    {
        SettingKey = key;
        SettingValue = value;
    }
}
