// Stand-in for the consent plug-in (not available here): tells from the device's culture whether
// the user is in the region where the consent rules apply (EU and EEA).
using System;
using System.Globalization;

public class ConsentManager
{
    static readonly string[] ConsentRegions =
    {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT",
        "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO"
    };

    public static readonly ConsentManager Instance = new ConsentManager();

    /// <summary>True when the region of the current culture (its last part) is in the EU or EEA.</summary>
    public bool IsUE()
    {
        string name = CultureInfo.CurrentCulture.Name;
        return Array.IndexOf(ConsentRegions, name.Substring(name.LastIndexOf('-') + 1)) >= 0;
    }
}
