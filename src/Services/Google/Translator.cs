/*
 * Translates text through the Google Cloud Translation v2 REST endpoint, posting a JSON body and
 * reading back the first translation. On any failure it shows an error dialog and returns the
 * input unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace BrataVan.Services.Google
{

    public class Translator
    {
        /// <summary>
        /// Static, so every Translator instance shares one client and its connections instead of
        /// creating one per call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public async Task<string> TranslateTextAsync(string text, string targetLanguage)
        {
            // Null, empty or whitespace input returns an empty string without sending a request.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            try
            {
                string googleApiKey = "YOUR_GOOGLE_API_KEY";
                var url = $"https://translation.googleapis.com/language/translate/v2?key={googleApiKey}";

                var requestBody = new
                {
                    q = text,
                    target = targetLanguage,
                    format = "text"
                };

                string json = JsonConvert.SerializeObject(requestBody);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content);
                // A non-success status throws here, so the catch block below handles it.
                response.EnsureSuccessStatusCode();

                string responseBody = await response.Content.ReadAsStringAsync();
                JObject result = JObject.Parse(responseBody);
                // Only the first entry is read, because a single string is sent in q.
                var translatedText = result["data"]["translations"][0]["translatedText"];

                return translatedText.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Translation error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return text; // Return the original text if translation fails
            }
        }
    }
}
