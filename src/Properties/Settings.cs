using System.Configuration;

namespace MSPANotify.Properties
{
    internal sealed partial class Settings
    {
        public Settings()
        {
            // Mono writes a setting that still holds its default as an empty value, which the
            // next start reads back as "" (an empty lastMacroDirectory stops the start). Setting
            // every value before a save makes each one written out in full.
            SettingsSaving += (sender, e) =>
            {
                foreach (SettingsPropertyValue value in PropertyValues)
                {
                    value.PropertyValue = value.PropertyValue;
                }
            };
        }
    }
}
