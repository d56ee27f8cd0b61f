/*
 * Pairs a country name with its country code as two strings.
 */
namespace rentaLix.Model
{
    public class LanguageModel
    {
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }
}
