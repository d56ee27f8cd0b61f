// Stands in for Plugin.Multilingual (written from rentaLix's calls): CrossMultilingual.Current keeps
// the app's chosen culture (set by CommanHelper.LanguageChangeHelper, read by TranslateExtension);
// until set it is the phone's UI culture.
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static MultilingualImplementation Current { get; } = new MultilingualImplementation();
    }

    public class MultilingualImplementation
    {
        CultureInfo _culture;

        public CultureInfo CurrentCultureInfo
        {
            get => _culture ?? CultureInfo.CurrentUICulture;
            set => _culture = value;
        }
    }
}
