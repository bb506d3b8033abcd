/*
 * Every public call goes through Send. Send reads the server address from the settings on each
 * request and attaches the bearer token when one is given. It also sends the JSON body, then
 * parses the reply into a response wrapper whose Data list is unwrapped. The material and service
 * halves mirror each other and differ only in the path prefix and the wrapper and element types.
 * The Get and search methods take the token as an argument, while IsTokenValid, the Add and the
 * Update methods read Settings.Default.AuthToken. Update addresses the entry by item._id, which
 * for a newly created item is the one Add copied back from the server.
 */
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Commands.ClassifierWork.Model;
using BrataVan.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BrataVan.Services.Classifier
{
    /// <summary>
    /// Client of the classifier web service at Settings.Default.ClassifierServerUrl. Every request
    /// carries the token as "Authorization: Bearer". The Get, Add and Update methods throw on a
    /// non-success status (the windows catch it); the searches return the error instead.
    /// </summary>
    public class ClassifierServer
    {
        /// <summary>
        /// Static, so every instance shares one client and its connections; the token goes on each
        /// HttpRequestMessage rather than on the client's default headers, so concurrent calls with
        /// different tokens do not interfere.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Asks the server whether the stored token is still accepted. Any failure gives false.
        /// </summary>
        public async Task<bool> IsTokenValid()
        {
            try
            {
                // T is object, so the body is read but its content is ignored; only reaching the
                // return matters, and a rejected token (non-success status), a network failure or
                // unreadable JSON all end in the catch.
                await Send<object>(HttpMethod.Get, "/api/v1/auth/me", Settings.Default.AuthToken);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region Materials

        public async Task<List<ClassifierMaterialElements>> GetMainCategoriesOfMaterials(string authToken)
        {
            // The ?. gives null instead of throwing when the body parses to null.
            return (await Send<ClassifierResponseMaterials>(HttpMethod.Get, "/api/v1/material/main", authToken))?.Data;
        }

        public async Task<List<ClassifierMaterialElements>> GetMaterialsByParent(string parentId, string authToken)
        {
            // Escaping keeps the id one path segment, e.g. "a/b" is sent as "a%2Fb"; a null
            // parentId throws ArgumentNullException before any request.
            return (await Send<ClassifierResponseMaterials>(HttpMethod.Get, "/api/v1/material/parent/" + Uri.EscapeDataString(parentId), authToken))?.Data;
        }

        public Task<(List<ClassifierMaterialElements>, Exception)> SearchMaterialsByCode(string text, string authToken)
        {
            // "code" becomes the last path segment, giving /api/v1/material/search/code?text=....
            return SearchMaterials("code", text, authToken);
        }

        public Task<(List<ClassifierMaterialElements>, Exception)> SearchMaterialsByDescription(string text, string authToken)
        {
            return SearchMaterials("description", text, authToken);
        }

        /// <summary>
        /// The server assigns the new entry's _id; it is copied back onto item.
        /// </summary>
        public async Task AddNewMaterial(ClassifierMaterialElements item)
        {
            // The reply is expected to hold the saved entry as the first element of Data; if Data
            // is missing or empty, saved is null and item keeps whatever _id it had.
            var saved = (await Send<ClassifierResponseMaterials>(HttpMethod.Post, "/api/v1/material", Settings.Default.AuthToken, item))?.Data?.FirstOrDefault();
            if (saved != null)
            {
                item._id = saved._id;
            }
        }

        /// <summary>
        /// The fields left null are not sent, so the server keeps their stored values.
        /// </summary>
        public async Task UpdateMaterialOnServer(ClassifierMaterialElements item)
        {
            // A null item._id makes EscapeDataString throw ArgumentNullException before anything
            // is sent.
            await Send<ClassifierResponseMaterials>(HttpMethod.Put, "/api/v1/material/" + Uri.EscapeDataString(item._id), Settings.Default.AuthToken, item);
        }

        private async Task<(List<ClassifierMaterialElements>, Exception)> SearchMaterials(string by, string text, string authToken)
        {
            try
            {
                // The text is escaped as a query value, e.g. "steel 10%" is sent as
                // "steel%2010%25"; a null text throws inside the try, so it comes back as the
                // error of the tuple.
                var response = await Send<ClassifierResponseMaterials>(HttpMethod.Get, $"/api/v1/material/search/{by}?text={Uri.EscapeDataString(text)}", authToken);
                // A successful reply without Data yields an empty list. The caller can therefore
                // tell "no matches" (empty list, null error) from a failure (null list,
                // exception).
                return (response?.Data ?? new List<ClassifierMaterialElements>(), null);
            }
            catch (Exception ex)
            {
                return (null, ex);
            }
        }

        #endregion Materials

        #region Services

        /// <summary>
        /// The service methods repeat the material ones against /api/v1/service and parse into
        /// ClassifierResponseServices.
        /// </summary>
        public async Task<List<ClassifierWorkElements>> GetMainCategoriesOfServices(string authToken)
        {
            return (await Send<ClassifierResponseServices>(HttpMethod.Get, "/api/v1/service/main", authToken))?.Data;
        }

        public async Task<List<ClassifierWorkElements>> GetServicesByParent(string parentId, string authToken)
        {
            return (await Send<ClassifierResponseServices>(HttpMethod.Get, "/api/v1/service/parent/" + Uri.EscapeDataString(parentId), authToken))?.Data;
        }

        public Task<(List<ClassifierWorkElements>, Exception)> SearchWorksByCode(string text, string authToken)
        {
            return SearchServices("code", text, authToken);
        }

        public Task<(List<ClassifierWorkElements>, Exception)> SearchWorkByDescription(string text, string authToken)
        {
            return SearchServices("description", text, authToken);
        }

        public async Task AddNewService(ClassifierWorkElements item)
        {
            var saved = (await Send<ClassifierResponseServices>(HttpMethod.Post, "/api/v1/service", Settings.Default.AuthToken, item))?.Data?.FirstOrDefault();
            if (saved != null)
            {
                item._id = saved._id;
            }
        }

        public async Task UpdateServiceOnServer(ClassifierWorkElements item)
        {
            await Send<ClassifierResponseServices>(HttpMethod.Put, "/api/v1/service/" + Uri.EscapeDataString(item._id), Settings.Default.AuthToken, item);
        }

        private async Task<(List<ClassifierWorkElements>, Exception)> SearchServices(string by, string text, string authToken)
        {
            try
            {
                var response = await Send<ClassifierResponseServices>(HttpMethod.Get, $"/api/v1/service/search/{by}?text={Uri.EscapeDataString(text)}", authToken);
                return (response?.Data ?? new List<ClassifierWorkElements>(), null);
            }
            catch (Exception ex)
            {
                return (null, ex);
            }
        }

        #endregion Services

        /// <summary>
        /// Sends body (if any) as JSON and parses the answer as T. A non-success status throws
        /// HttpRequestException.
        /// </summary>
        private static async Task<T> Send<T>(HttpMethod method, string path, string authToken, object body = null)
        {
            using (var request = new HttpRequestMessage(method, Settings.Default.ClassifierServerUrl.TrimEnd('/') + path))
            {
                // A null or empty token sends no Authorization header at all, leaving it to the
                // server to refuse or accept the request.
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                if (body != null)
                {
                    // The body is serialized with Newtonsoft's default settings and sent as UTF-8
                    // with the application/json content type.
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                using (var response = await client.SendAsync(request))
                {
                    // This throws before the content is read, so an error reply's body is never
                    // parsed into T.
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
