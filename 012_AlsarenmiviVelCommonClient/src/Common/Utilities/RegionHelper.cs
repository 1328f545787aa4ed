using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Alsaren.miviVel.Common.Client.Common.Utilities
{
    /// <summary>
    /// Countries, China's provinces and the cities of each, with the keys an account's region is
    /// written with ("country|province|city"), from the embedded <c>Resources/Region.json</c>.
    /// </summary>
    public static class RegionHelper
    {
        private static readonly JObject _regions = Load();

        private static JObject Load()
        {
            var assembly = typeof(RegionHelper).Assembly;
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.Region.json"))
            using (var reader = new StreamReader(stream))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        private static IEnumerable<JToken> Countries => _regions["Countries"];

        private static IEnumerable<JToken> Provinces => _regions["ChinaProvinces"];

        private static string NameOf(IEnumerable<JToken> items, string key) => (string)items?.FirstOrDefault(i => (string)i["Key"] == key)?["Name"] ?? string.Empty;

        private static string KeyOf(IEnumerable<JToken> items, string name) => (string)items?.FirstOrDefault(i => (string)i["Name"] == name)?["Key"] ?? string.Empty;

        private static IEnumerable<JToken> CitiesOf(IEnumerable<JToken> items, string match, string field) => items.FirstOrDefault(i => (string)i[field] == match)?["Cities"] ?? new JArray();

        /// <summary>The countries' names.</summary>
        public static IEnumerable<string> GetCountryNames() => Countries.Select(c => (string)c["Name"]);

        /// <summary>The name of the country with the key.</summary>
        public static string GetCountryName(string countryKey) => NameOf(Countries, countryKey);

        /// <summary>The key of the named country.</summary>
        public static string GetCountryKey(string countryName) => KeyOf(Countries, countryName);

        /// <summary>China's provinces' names.</summary>
        public static IEnumerable<string> GetChinaProvinces() => Provinces.Select(p => (string)p["Name"]);

        /// <summary>The name of China's province with the key.</summary>
        public static string GetChinaProvinceName(string provinceKey) => NameOf(Provinces, provinceKey);

        /// <summary>The key of China's named province.</summary>
        public static string GetChinaProvinceKey(string provinceName) => KeyOf(Provinces, provinceName);

        /// <summary>The names of the named province's cities.</summary>
        public static IEnumerable<string> GetChinaCities(string provinceName) => CitiesOf(Provinces, provinceName, "Name").Select(c => (string)c["Name"]);

        /// <summary>The name of a city of China, by the keys of its province and itself.</summary>
        public static string GetChinaCityName(string provinceKey, string cityKey) => NameOf(CitiesOf(Provinces, provinceKey, "Key"), cityKey);

        /// <summary>The key of a city of China, by the names of its province and itself.</summary>
        public static string GetChinaCityKey(string provinceName, string cityName) => KeyOf(CitiesOf(Provinces, provinceName, "Name"), cityName);

        /// <summary>The names of the named country's cities.</summary>
        public static IEnumerable<string> GetOtherCountryCities(string countryName) => CitiesOf(Countries, countryName, "Name").Select(c => (string)c["Name"]);

        /// <summary>
        /// The name of a city of another country; the country and the city may each be given by
        /// key or by name. Empty when there is no such city.
        /// </summary>
        public static string GetOtherCountryCityName(string country, string city)
        {
            var countryItem = Countries.FirstOrDefault(c => (string)c["Key"] == country || (string)c["Name"] == country);
            var cityItem = countryItem?["Cities"].FirstOrDefault(c => (string)c["Key"] == city || (string)c["Name"] == city);
            return (string)cityItem?["Name"] ?? string.Empty;
        }
    }
}
