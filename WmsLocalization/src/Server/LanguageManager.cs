using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using WmsLocalization.Assets;

namespace WmsLocalization.Server;

/// <summary>
/// Applies the configured language to the resource texts and the UI culture.
/// </summary>
public static class LanguageManager
{
    /// <summary>
    /// Culture code of the texts in use, e.g. "en-US".
    /// </summary>
    public static string GetCurrentLanguage()
    {
        return (ResLanguage.Culture ?? CultureInfo.CurrentUICulture).Name;
    }

    /// <summary>
    /// Sets the culture of ResLanguage and of the UI thread; an empty code keeps the current one.
    /// </summary>
    public static void SetLanguage(string languageCode)
    {
        if (string.IsNullOrWhiteSpace(languageCode))
        {
            return;
        }
        var culture = CultureInfo.GetCultureInfo(languageCode);
        ResLanguage.Culture = culture;
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }

    /// <summary>
    /// The [Description] text of an enum member, or its name when it has none.
    /// </summary>
    public static string GetDes(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }
}
