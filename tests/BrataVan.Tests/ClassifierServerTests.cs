/*
 * Exercises ClassifierServer against a real ClassifierBackend process, seeded with a small JSON
 * classifier and holding one registered account. ClassifierBackendFixture does the setup once per
 * test class, in order: it writes the seed to a temporary folder and launches the backend on a
 * free loopback port. It then polls until the backend answers, points
 * Settings.Default.ClassifierServerUrl at it and registers the account. Dispose stops the process
 * if it still runs, deletes the folder, restores the URL and removes saved credentials. Before
 * each test, ClassifierServerTests saves the URL and the account's credentials again, because the
 * client reads both from Settings and some tests change or remove them.
 */
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Commands.ClassifierWork.Model;
using BrataVan.Commands.UserAccountControl.Model;
using BrataVan.Commands.UserAccountControl.Utils;
using BrataVan.Properties;
using BrataVan.Services.Classifier;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BrataVan.Tests
{
    /// <summary>
    /// Starts the classifier stand-in (stubs/ClassifierBackend, built through the test project's
    /// reference to it) on a free loopback port with a small classifier, and registers one account
    /// through it the way RegisterView does.
    /// </summary>
    public class ClassifierBackendFixture : IDisposable
    {
        /// <summary>
        /// Used both to register the account and whenever tests save credentials or log in again,
        /// so all of them agree on one password.
        /// </summary>
        public const string Password = "secret-1";

        /// <summary>
        /// Seed written to classifier.json for the backend: one root material and one root service,
        /// each with Unit "category" and no ParentElementId, plus children that point at them
        /// through ParentElementId. Tests depend on these exact codes, units and prices, for
        /// example the single root per list and the brick's price 12.5 and consumption 400.
        /// </summary>
        private const string Data = @"{
  ""materials"": [
    { ""_id"": ""m-44"", ""Code"": ""44000000-0"", ""DescriptionUA"": ""Конструкції та конструкційні матеріали"", ""DescriptionEN"": ""Construction structures and materials"", ""Unit"": ""category"" },
    { ""_id"": ""m-4411"", ""Code"": ""44111000-1"", ""DescriptionUA"": ""Цегла керамічна"", ""DescriptionEN"": ""Ceramic brick"", ""Unit"": ""pcs"", ""Price"": 12.5, ""Currency"": ""UAH"", ""ParentElementId"": ""m-44"", ""ConsumptionPer1m3"": 400 },
    { ""_id"": ""m-4419"", ""Code"": ""44114000-2"", ""DescriptionUA"": ""Бетон"", ""DescriptionEN"": ""Concrete"", ""Unit"": ""m3"", ""Price"": 3100, ""Currency"": ""UAH"", ""ParentElementId"": ""m-44"" }
  ],
  ""services"": [
    { ""_id"": ""s-45"", ""Code"": ""45000000-7"", ""DescriptionUA"": ""Будівельні роботи"", ""DescriptionEN"": ""Construction work"", ""Unit"": ""category"" },
    { ""_id"": ""s-4526"", ""Code"": ""45261000-4"", ""DescriptionUA"": ""Покрівельні роботи"", ""DescriptionEN"": ""Roofing work"", ""Unit"": ""m2"", ""Price"": 250, ""Currency"": ""UAH"", ""ParentElementId"": ""s-45"" }
  ]
}";

        private readonly Process process;
        /// <summary>
        /// Collects the backend's stdout and stderr lines so a failed start can report them; both
        /// event handlers lock it because they can run on different threads.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        private readonly string folder;
        /// <summary>
        /// URL that Settings held before the fixture replaced it; Dispose puts it back.
        /// </summary>
        private readonly string previousUrl;

        public string Url { get; }
        public UserResponse Account { get; }

        public ClassifierBackendFixture()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) gives each fixture its own folder,
            // so concurrent runs do not share a seed file.
            folder = Path.Combine(Path.GetTempPath(), "BrataVanClassifier-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var dataPath = Path.Combine(folder, "classifier.json");
            File.WriteAllText(dataPath, Data);

            // Binding to port 0 lets the OS pick a free port; the listener is stopped right after
            // reading it so the backend can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            // DOTNET_HOST_PATH names the host running the tests when it is set; otherwise "dotnet"
            // is looked up through PATH. Output must be redirected for the asynchronous reads
            // below to work.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // ArgumentList passes each item as one argument, so a DLL or data path containing
            // spaces needs no quoting.
            foreach (var argument in new[] { FindBackend(), "--urls", Url, "--data", dataPath })
            {
                start.ArgumentList.Add(argument);
            }
            process = Process.Start(start);
            // When a stream closes, e.Data is null and AppendLine then adds only a line break.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            // Reading starts before the wait, so a backend that fails early already has its
            // messages in output when WaitUntilAnswering throws.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Settings and registration come only after this, since registering needs a backend
            // that answers.
            WaitUntilAnswering();

            previousUrl = Settings.Default.ClassifierServerUrl;
            Settings.Default.ClassifierServerUrl = Url;
            // Registers through the same endpoint and body shape the app uses; the returned user
            // and token are what each test later saves as credentials.
            Account = Post<UserResponse>("/api/v1/auth/register", new UserRegister
            {
                name = "Olena",
                lastName = "Kovalenko",
                company = "BrataVan",
                jobRole = "Estimator",
                phone = "+380501234567",
                email = "olena@example.com",
                password = Password
            });
        }

        /// <summary>
        /// Posts JSON the way RegisterView and LoginView do and parses the answer.
        /// </summary>
        public T Post<T>(string path, object body)
        {
            // Blocks on .Result so the constructor can call it synchronously.
            // EnsureSuccessStatusCode turns a non-2xx answer into HttpRequestException, so a
            // failed registration makes the whole fixture fail.
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = client.PostAsync(Url + path, content).Result;
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The newest ClassifierBackend.dll under stubs/ClassifierBackend/bin, found by walking up
        /// from the test output folder.
        /// </summary>
        private static string FindBackend()
        {
            // Climbs from the test output folder toward the root. The first ancestor whose
            // stubs/ClassifierBackend/bin holds the DLL wins; a bin folder without the DLL does
            // not stop the climb.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var bin = Path.Combine(dir.FullName, "stubs", "ClassifierBackend", "bin");
                if (Directory.Exists(bin))
                {
                    // Searches every subfolder of bin, so any configuration or target folder
                    // counts; when several builds exist, the one written last is used.
                    var dll = Directory.GetFiles(bin, "ClassifierBackend.dll", SearchOption.AllDirectories)
                        .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
                    if (dll != null)
                    {
                        return dll;
                    }
                }
            }
            // Reached only after the root folder itself has been checked.
            throw new FileNotFoundException("ClassifierBackend.dll not found; build stubs/ClassifierBackend first.");
        }

        /// <summary>
        /// Polls until any HTTP answer arrives; GetAsync does not throw on error statuses, so even
        /// a 401 or 404 counts as started. Refused connections and the 2-second request timeout
        /// surface from Wait as AggregateException and lead to another try after 100 ms. It gives
        /// up, with the collected output, once the process has exited or 30 seconds have passed.
        /// </summary>
        private void WaitUntilAnswering()
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    if (process.HasExited || DateTime.UtcNow > deadline)
                    {
                        throw new InvalidOperationException("The classifier stand-in did not start:\n" + output);
                    }
                    try
                    {
                        client.GetAsync(Url + "/api/v1/material").Wait();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // Kill(true) ends the whole process tree; WaitForExit makes the process release
                // the seed file before its folder is deleted.
                process.Kill(true);
                process.WaitForExit();
            }
            process.Dispose();
            Directory.Delete(folder, true);
            // Restoring the URL keeps classes that run later from calling a port that is now
            // closed; the credentials removed are those the tests saved.
            Settings.Default.ClassifierServerUrl = previousUrl;
            UserAuthManager.RemoveCredentials();
        }
    }

    /// <summary>
    /// ClassifierServer against the stand-in, job by job as the classifier windows use it. All in
    /// one class, so they never run in parallel with each other over the shared Settings.
    /// </summary>
    public class ClassifierServerTests : IClassFixture<ClassifierBackendFixture>
    {
        private readonly ClassifierBackendFixture fixture;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own ClassifierServer
        /// while the fixture and its backend are shared by all of them.
        /// </summary>
        private readonly ClassifierServer server = new ClassifierServer();
        private readonly string token;

        /// <summary>
        /// Runs before every test and saves the URL and credentials again, because SignIn removes
        /// them and WrongToken overwrites the token. Without this, a test's outcome would depend on
        /// which test ran before it.
        /// </summary>
        public ClassifierServerTests(ClassifierBackendFixture fixture)
        {
            this.fixture = fixture;
            var account = fixture.Account;
            Settings.Default.ClassifierServerUrl = fixture.Url;
            UserAuthManager.SaveCredentials(account.user.name, account.user.email, account.user.role, account.token, ClassifierBackendFixture.Password);
            token = account.token;
        }

        [Fact]
        public async Task SignIn_SavesTheAccountAndTheTokenIsAccepted()
        {
            // The role is not set in the registration body; "user" is the value the backend
            // returns.
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(token, Settings.Default.AuthToken);
            Assert.Equal("Olena", Settings.Default.UserName);
            Assert.Equal("olena@example.com", Settings.Default.UserEmail);
            Assert.Equal("user", Settings.Default.UserRole);
            Assert.True(await server.IsTokenValid());

            // Logging in again, as LoginView does, gives another token that works too.
            var login = fixture.Post<UserResponse>("/api/v1/auth/login", new { email = "olena@example.com", password = ClassifierBackendFixture.Password });
            UserAuthManager.SaveCredentials(login.user.name, login.user.email, login.user.role, login.token, ClassifierBackendFixture.Password);
            // A fresh login yields a token different from the registration one, and that new
            // stored token is accepted.
            Assert.NotEqual(token, Settings.Default.AuthToken);
            Assert.True(await server.IsTokenValid());

            UserAuthManager.RemoveCredentials();
            // RemoveCredentials leaves empty strings, not null, and the token check then fails
            // because it reads the stored token.
            Assert.Equal("", Settings.Default.AuthToken);
            Assert.Equal("", Settings.Default.UserEmail);
            Assert.False(await server.IsTokenValid());
        }

        [Fact]
        public async Task Browse_MainCategoriesAndTheirChildren()
        {
            // Single holds because the seed has exactly one material without a parent.
            var material = Assert.Single(await server.GetMainCategoriesOfMaterials(token));
            Assert.Equal("44000000-0", material.Code);
            var materials = await server.GetMaterialsByParent(material._id, token);
            // A predicate is used because the children include the concrete and, depending on test
            // order, the item Materials_AddFindAndUpdate adds under m-44.
            var brick = Assert.Single(materials, m => m.Code == "44111000-1");
            Assert.Equal(12.5, brick.Price);
            Assert.Equal("pcs", brick.Unit);
            Assert.Equal(400, brick.ConsumptionPer1m3);
            // Every returned child must carry the root's id, so no other branch leaks into the
            // list.
            Assert.All(materials, m => Assert.Equal(material._id, m.ParentElementId));

            var service = Assert.Single(await server.GetMainCategoriesOfServices(token));
            Assert.Equal("Construction work", service.DescriptionEN);
            var services = await server.GetServicesByParent(service._id, token);
            // Contains rather than Single, since Services_AddFindAndUpdate may already have added
            // a second child under s-45.
            Assert.Contains(services, s => s.Code == "45261000-4" && s.Price == 250 && s.Unit == "m2");
        }

        [Fact]
        public async Task Search_ByCodeAndByDescription()
        {
            // The query carries a trailing word, yet the brick must be found and every result must
            // start with 4411.
            var (byCode, error) = await server.SearchMaterialsByCode("4411 brick", token);
            Assert.Null(error);
            Assert.Contains(byCode, m => m.Code == "44111000-1");
            Assert.All(byCode, m => Assert.StartsWith("4411", m.Code));

            // Description search ignores case: a lower-case query matches the capitalised
            // Ukrainian description, and "CONCRETE" matches "Concrete".
            var (byUkrainian, _) = await server.SearchMaterialsByDescription("цегла", token);
            Assert.Equal("44111000-1", Assert.Single(byUkrainian).Code);
            var (byEnglish, _) = await server.SearchMaterialsByDescription("CONCRETE", token);
            Assert.Equal("44114000-2", Assert.Single(byEnglish).Code);

            var (works, workError) = await server.SearchWorksByCode("45261000", token);
            Assert.Null(workError);
            Assert.Equal("Roofing work", Assert.Single(works).DescriptionEN);
            var (worksByText, _) = await server.SearchWorkByDescription("покрівельні роботи", token);
            Assert.Equal("45261000-4", Assert.Single(worksByText).Code);
            // A query matching nothing gives an empty list with no error, unlike a failed request,
            // which gives a null list.
            var (none, noneError) = await server.SearchWorkByDescription("no such work", token);
            Assert.Null(noneError);
            Assert.Empty(none);
        }

        [Fact]
        public async Task Materials_AddFindAndUpdate()
        {
            // As AddMaterialWindow builds it: no _id, the parent's id, the entered fields.
            var item = new ClassifierMaterialElements
            {
                Code = "44191000-5",
                DescriptionUA = "Різні будівельні матеріали з деревини",
                DescriptionEN = "Miscellaneous wood construction materials",
                Origin = true,
                Unit = "m3",
                Price = 9500,
                Currency = "UAH",
                ParentElementId = "m-44"
            };
            // AddNewMaterial takes no token and writes the new _id into the passed object, which
            // the next assertions rely on.
            await server.AddNewMaterial(item);
            Assert.False(string.IsNullOrEmpty(item._id));
            Assert.Contains(await server.GetMaterialsByParent("m-44", token), m => m._id == item._id && m.Price == 9500);
            // The query's two words are not adjacent in "Miscellaneous wood construction
            // materials", and exactly this item is still expected.
            var (found, _) = await server.SearchMaterialsByDescription("wood materials", token);
            Assert.Equal(item._id, Assert.Single(found)._id);

            // As EditMaterialWindow builds it: a new object with the same _id and no Code.
            await server.UpdateMaterialOnServer(new ClassifierMaterialElements
            {
                _id = item._id,
                DescriptionUA = item.DescriptionUA,
                DescriptionEN = "Wood construction materials",
                Unit = "m3",
                Price = 240,
                Currency = "USD",
                ParentElementId = "m-44"
            });
            var updated = Assert.Single(await server.GetMaterialsByParent("m-44", token), m => m._id == item._id);
            Assert.Equal(240, updated.Price);
            Assert.Equal("USD", updated.Currency);
            Assert.Equal("Wood construction materials", updated.DescriptionEN);
            // Code was left null in the update, yet the stored code remains, so fields missing
            // from the update keep their values.
            Assert.Equal("44191000-5", updated.Code);
        }

        [Fact]
        public async Task Services_AddFindAndUpdate()
        {
            var item = new ClassifierWorkElements
            {
                Code = "45262000-1",
                DescriptionUA = "Спеціальні будівельні роботи",
                DescriptionEN = "Special trade construction works",
                Unit = "m2",
                Price = 180,
                Currency = "UAH",
                ParentElementId = "s-45"
            };
            await server.AddNewService(item);
            // As with materials, AddNewService fills in _id on the object it was given.
            Assert.False(string.IsNullOrEmpty(item._id));
            var (found, _) = await server.SearchWorksByCode("45262000", token);
            Assert.Equal(item._id, Assert.Single(found)._id);

            await server.UpdateServiceOnServer(new ClassifierWorkElements
            {
                _id = item._id,
                DescriptionUA = item.DescriptionUA,
                DescriptionEN = item.DescriptionEN,
                Unit = "m3",
                Price = 320,
                Currency = "UAH",
                ParentElementId = "s-45"
            });
            var updated = Assert.Single(await server.GetServicesByParent("s-45", token), s => s._id == item._id);
            Assert.Equal(320, updated.Price);
            Assert.Equal("m3", updated.Unit);
            // The unit changed from m2 to m3 while the code, left out of the update, is kept.
            Assert.Equal("45262000-1", updated.Code);
        }

        [Fact]
        public async Task WrongToken_GivesNoData_AndSearchReturnsTheError()
        {
            // Reads by root or by parent throw HttpRequestException carrying the 401 status.
            var thrown = await Assert.ThrowsAsync<HttpRequestException>(() => server.GetMainCategoriesOfMaterials("wrong-token"));
            Assert.Equal(HttpStatusCode.Unauthorized, thrown.StatusCode);
            await Assert.ThrowsAsync<HttpRequestException>(() => server.GetServicesByParent("s-45", "wrong-token"));

            // Searches do not throw: they return a null list together with the exception.
            var (results, error) = await server.SearchMaterialsByCode("4411", "wrong-token");
            Assert.Null(results);
            Assert.IsType<HttpRequestException>(error);
            var (works, workError) = await server.SearchWorkByDescription("roofing", "wrong-token");
            Assert.Null(works);
            Assert.IsType<HttpRequestException>(workError);

            // Add, update and the token check use the stored token.
            Settings.Default.AuthToken = "wrong-token";
            // The constructor saves the real token again before the next test, so this change does
            // not carry over.
            Assert.False(await server.IsTokenValid());
            await Assert.ThrowsAsync<HttpRequestException>(() => server.AddNewService(new ClassifierWorkElements { Code = "45000000-7", ParentElementId = "s-45" }));
        }
    }
}
