/*
 * XAML markup extension that turns the resource key in Text into its string for the culture held
 * by the Multilingual plugin, read from the embedded AppResources resource set.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using rentaLix.AppResource;
using Plugin.Multilingual;

namespace rentaLix.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "rentaLix.AppResource.AppResources";

        /// <summary>
        /// Lazy builds the ResourceManager once, on first lookup, and all instances share it.
        /// </summary>
        public static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(
            () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                // A missing Text yields an empty string. A key with no entry makes GetString
                // return null, and any exception also returns null.
                if (Text == null)
                    return "";

                CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                string translation = resmgr.Value.GetString(Text, ci);
                return translation;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
    }
}
