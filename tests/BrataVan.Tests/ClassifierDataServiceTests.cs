/*
 * Checks how ClassifierDataService loads the material, service and budget classifiers from each
 * source named by Settings.Default.ClassifierSource, and how three builders turn element rows and
 * a classifier into numbered, priced estimate rows. Settings.Default is process-wide state: the
 * constructor clears buffering and the saved copies, and Dispose deletes the temporary folder and
 * resets the source and material switches. xUnit builds a new instance for each test, so each test
 * gets its own folder. The shared ClassifierBackendFixture supplies the web service URL and token
 * for the Online test, and the Reserve Online test runs its own loopback HttpListener and counts
 * downloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Autodesk.Revit.DB;
using BrataVan.Commands.AddProject.Models;
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Commands.GoogleDataCenter.Models;
using BrataVan.Models;
using BrataVan.Properties;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using Xunit;

namespace BrataVan.Tests
{
    /// <summary>
    /// The classifier data of the count commands, from each source, and the estimate rows built
    /// from it.
    /// </summary>
    public class ClassifierDataServiceTests : IClassFixture<ClassifierBackendFixture>, IDisposable
    {
        /// <summary>
        /// One brick whose ConsumptionPer1m2 of 52 is checked later. The local server sends this
        /// exact text, and the saved copy must equal it character for character.
        /// </summary>
        private const string Materials = @"{""data"":[{""_id"":""m1"",""Code"":""44111000-1"",""DescriptionEN"":""Brick"",""Unit"":""pcs."",""Price"":12.5,""Currency"":""UAH"",""ConsumptionPer1m2"":52}]}";
        /// <summary>
        /// One masonry work measured in m2. Its code matches the wall's work code in the first test
        /// and the budget file's entry.
        /// </summary>
        private const string Services = @"{""data"":[{""_id"":""s1"",""Code"":""45262500-6"",""DescriptionEN"":""Masonry work"",""Unit"":""m2"",""Price"":250,""Currency"":""UAH""}]}";

        private readonly ClassifierBackendFixture backend;
        /// <summary>
        /// A fresh folder per test instance, under the system temp path; Dispose deletes it with
        /// everything written into it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BrataVanData-" + Guid.NewGuid().ToString("N"));
        private readonly ClassifierDataService service = new ClassifierDataService();

        /// <summary>
        /// Settings.Default outlives each test, so a copy saved or buffering switched on by one
        /// test is cleared here before the next one reads.
        /// </summary>
        public ClassifierDataServiceTests(ClassifierBackendFixture backend)
        {
            this.backend = backend;
            Directory.CreateDirectory(folder);
            Settings.Default.ClassifierBufferOnline = false;
            Settings.Default.SerializedClassifierMaterial = "";
            Settings.Default.SerializedClassifierService = "";
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
            Settings.Default.ClassifierSource = "Online";
            Settings.Default.ClassifierBufferOnline = false;
            Settings.Default.MainMaterials = true;
            Settings.Default.AdditionalMaterials = false;
        }

        /// <summary>
        /// Gives back the full path so that it can go straight into a file path setting.
        /// </summary>
        private string WriteFile(string name, string json)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, json);
            return path;
        }

#pragma warning disable CS0612
        [Fact]
        public void ReserveOfflineReadsTheChosenFilesAndGetUnitUsesTheServiceRead()
        {
            // Reserve Offline reads the classifiers from the JSON files whose paths are held in
            // the two settings below.
            Settings.Default.ClassifierSource = "Reserve Offline";
            Settings.Default.ClassifierMaterialFilePath = WriteFile("materials.json", Materials);
            Settings.Default.ClassifierServiceFilePath = WriteFile("services.json", Services);

            var brick = service.GetClassifierMaterial().data.Single();
            Assert.Equal("44111000-1", brick.Code);
            Assert.Equal("Masonry work", service.GetClassifierService().data.Single().DescriptionEN);

            // The wall's work is counted per m2, so the brick's consumption per m2 applies.
            var model = new TestModel();
            var wall = model.Add(new Wall(), BuiltInCategory.OST_Walls);
            wall.AddParameter(TestModel.Text(StaticProjectParameters.cpvWorkCodeGUID, "45262500-6"));
            Assert.Equal(52, GetUnit.GetMaterialPerUnitFromClassifier(wall, brick));
        }
#pragma warning restore CS0612

        [Fact]
        public void ReserveOnlineDownloadsFromTheSavedUrlAndBufferingKeepsTheCopy()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so that HttpListener can take that port for the URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            // Incremented on the server thread with Interlocked and read on the test thread after
            // each call returns.
            int downloads = 0;
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                // Answers every request with Materials whatever its path. Stopping the server
                // makes GetContext throw; those exceptions are swallowed and the loop ends once
                // IsListening is false. IsBackground keeps the thread from holding the process
                // open.
                var serving = new Thread(() =>
                {
                    while (server.IsListening)
                    {
                        try
                        {
                            var context = server.GetContext();
                            Interlocked.Increment(ref downloads);
                            var body = Encoding.UTF8.GetBytes(Materials);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                        catch (HttpListenerException) { }
                        catch (ObjectDisposedException) { }
                    }
                }) { IsBackground = true };
                serving.Start();
                Settings.Default.ClassifierSource = "Reserve Online";
                Settings.Default.UrlClassifierServerMaterialFromGoogle = url + "materials";

                // Updating downloads once and stores the body as the saved material copy.
                Assert.NotNull(service.UpdateClassifierMaterial());
                Assert.Equal(1, downloads);
                Assert.Equal(Materials, Settings.Default.SerializedClassifierMaterial);

                // With buffering on, the read is served from the saved copy, so the download count
                // stays at 1.
                Settings.Default.ClassifierBufferOnline = true;
                Assert.Equal("44111000-1", service.GetClassifierMaterial().data.Single().Code);
                Assert.Equal(1, downloads);

                // With buffering off, each read downloads again, which makes 2.
                Settings.Default.ClassifierBufferOnline = false;
                Assert.NotNull(service.GetClassifierMaterial());
                Assert.Equal(2, downloads);
                server.Stop();
            }
        }

        [Fact]
        public void OnlineReadsTheFullListsFromTheWebServiceWithTheToken()
        {
            Settings.Default.ClassifierSource = "Online";
            // The backend fixture's web service and the token of its account.
            Settings.Default.ClassifierServerUrl = backend.Url;
            Settings.Default.AuthToken = backend.Account.token;

            Assert.Contains(service.GetClassifierMaterial().data, m => m.Code == "44111000-1" && m.Price == 12.5);
            Assert.Contains(service.GetClassifierService().data, s => s.Code == "45261000-4" && s.Unit == "m2");
            // Reading the service list online also saves it into the serialized setting.
            Assert.Contains("45261000-4", Settings.Default.SerializedClassifierService);

            // A rejected token yields null from the read rather than an exception.
            Settings.Default.AuthToken = "wrong";
            Assert.Null(service.GetClassifierMaterial());
        }

        [Fact]
        public void BudgetIsReadOnlyWhenSwitchedOn()
        {
            Settings.Default.ClassifierSource = "Reserve Offline";
            Settings.Default.ClassifierBudgetFilePath = WriteFile("budget.json", Services);

            // The flag gates the budget: false gives null without the file being used, and true
            // reads it.
            Assert.Null(service.GetClassifierBudget(false));
            Assert.Equal("45262500-6", service.GetClassifierBudget(true).data.Single().Code);

            // A file that is not JSON also gives null instead of throwing.
            Settings.Default.ClassifierBudgetFilePath = WriteFile("broken.json", "not json");
            Assert.Null(service.GetClassifierBudget(true));
        }

        [Fact]
        public void ReserveOnlineWithoutUrlGivesNull()
        {
            Settings.Default.ClassifierSource = "Reserve Online";
            // With no saved URL for the service list, the read gives null.
            Settings.Default.UrlClassifierServerServiceFromGoogle = "";

            Assert.Null(service.GetClassifierService());
        }

#pragma warning disable CS0612
        [Fact]
        public void EstimateRowsNumberWorksWithAdditionalMaterialsAndTotals()
        {
            // Additional materials are counted and main ones are not, so the third material,
            // flagged MainMaterial, makes no row.
            Settings.Default.MainMaterials = false;
            Settings.Default.AdditionalMaterials = true;
            var model = new TestModel();
            var guid = StaticProjectParameters.cpvWorkCodeGUID;
            var rows = new List<ModelRevitElementForService>();
            foreach (var (code, volume) in new[] { ("45262500-6", 2.5), ("99999999-9", 1.0), ("45262500-6", 1.5) })
            {
                var wall = model.Add(new Wall(), BuiltInCategory.OST_Walls);
                wall.AddParameter(TestModel.Text(guid, code));
                rows.Add(code == "99999999-9"
                    ? new ModelRevitElementForService { Element = wall, Code = "~ not found", VolumePerUnit = volume }
                    : new ModelRevitElementForService
                    {
                        Element = wall, Code = code, Description = "Masonry work", Unit = "m2", VolumePerUnit = volume, PricePerUnit = 100,
                        Materials = new List<AdditionalMaterial>
                        {
                            new AdditionalMaterial { Code = "44111000-1", Unit = "m2", UserConsumption = 0.5, PricePerUnit = 20 },
                            new AdditionalMaterial { Code = "44190000-8", Unit = "pcs", UserConsumption = 0.625, PricePerUnit = 4 },
                            new AdditionalMaterial { Code = "44114000-2", Unit = "m3", UserConsumption = 1, PricePerUnit = 99, MainMaterial = true }
                        }
                    });
            }

            // An empty classifier, so numbers and descriptions come only from the rows themselves.
            var table = ElementWorkAndMaterials.GetAllElements(rows, new ModelElementJson { data = new List<ModelCpvClassifier>() });

            // Works are ordered by code; a code that matches no work still takes its number.
            Assert.Equal(new[] { "1", "2", "2.1", "2.2" }, table.Select(r => r.RowNumber));
            // The row whose code is "~ not found" is shown as "Add Code".
            Assert.Equal("Add Code", table[0].Code);
            var work = table[1];
            // The two walls with code 45262500-6 merge: 2.5 + 1.5 = 4, and 4 x 100 = 400.
            Assert.Equal(4, work.Volume);
            Assert.Equal(400, work.Total);
            // The first material scales with the work volume: 4 x 0.5 = 2 m2, and 2 x 20 = 40.
            Assert.Equal(2, table[2].Volume);
            Assert.Equal(40, table[2].Total);
            // Pieces are whole: 4 x 0.625 = 2.5 becomes 3.
            Assert.Equal((3, 10), (table[3].Volume, table[3].Total));
            // 400 + 40 + 10 = 450, and 450 / 4 m2 of work = 112.5 per unit.
            Assert.Equal(450, work.TotalCostWorkAndMaterials);
            Assert.Equal(112.5, work.PriceWorkAndMaterials);
        }
#pragma warning restore CS0612

#pragma warning disable CS0612
        [Fact]
        public void ProjectRowsTakeNumberDescriptionAndPriceFromTheServiceClassifier()
        {
            Settings.Default.MainMaterials = false;
            // Matches the entry's currency, UAH.
            Settings.Default.UserCurrency = "UAH";
            var model = new TestModel();
            var rows = new List<ModelRevitElementForService>();
            foreach (var (code, volume) in new[] { ("45262500-6", 2.5), ("45262500-6", 5.0), ("99999999-9", 1.0) })
            {
                var wall = model.Add(new Wall(), BuiltInCategory.OST_Walls);
                wall.AddParameter(TestModel.Text(StaticProjectParameters.cpvWorkCodeGUID, code));
                // Every row points at entry s1, but the third wall's work code is not s1's code,
                // and it ends in the Add Code row.
                rows.Add(new ModelRevitElementForService { Element = wall, IdDB = "s1", VolumePerUnit = volume });
            }
            var services = new ModelElementJson { data = new List<ModelCpvClassifier>
            {
                new ModelCpvClassifier { _id = "s1", RowNumber = 7, Code = "45262500-6", DescriptionEN = "Masonry work", Unit = "m2", Price = 250, Currency = "UAH" }
            } };

            var table = ElementWorkAnaMaterialModel.GetAllWorkAndMaterials(rows, services);

            var work = table.Single(r => r.Code == "45262500-6");
            // Number and description come from entry s1; 2.5 + 5.0 = 7.5, and 7.5 x 250 = 1875.
            Assert.Equal(("7", "Masonry work", 7.5, 1875.0), (work.RowNumber, work.Description, work.Volume, work.Total));
            // With main materials off, nothing is added, so the total cost equals the work total.
            Assert.Equal(1875, work.TotalCostWorkAndMaterials);
            Assert.Contains(table, r => r.Code == "Add Code" && r.Total == 0);
        }
#pragma warning restore CS0612

        [Fact]
        public void PlatformRowsPriceGroupedElementsFromTheShippedFile()
        {
            // The classifier file that ships beside the assembly, under
            // Commands/GoogleDataCenter/Data.
            var path = Path.Combine(Path.GetDirectoryName(typeof(ClassifierDataService).Assembly.Location), "Commands", "GoogleDataCenter", "Data", "ClassificationOfMaterialPlatforms.json");
            var classifier = service.GetClassifierFromFile(path);
            var model = new TestModel();
            // The floor belongs to Deck, which belongs to Platform A, so the row shows the outer
            // group and the inner group.
            var outer = model.Add(new Group { Name = "Platform A" });
            var inner = model.Add(new Group { Name = "Deck", GroupId = outer.Id });
            var phase = model.Add(new Phase { Name = "New Construction" });
            var floor = model.Add(new Floor { Name = "Slab", GroupId = inner.Id }, BuiltInCategory.OST_Floors);
            floor.AddParameter(TestModel.Text(StaticProjectParameters.cpvMaterialCodeGUID, "44114200-4"));
            // 2 m3 given in cubic feet (about 70.63 ft3). It comes back as 2 m3, compared to 6
            // decimals.
            floor.AddParameter(TestModel.Number(BuiltInParameter.HOST_VOLUME_COMPUTED, 2 / Math.Pow(0.3048, 3)));
            floor.AddParameter(TestModel.Id(BuiltInParameter.PHASE_CREATED, phase.Id));
            // A code not in the classifier makes no row, so rows[1] is the beam.
            var unknown = model.Add(new Floor(), BuiltInCategory.OST_Floors);
            unknown.AddParameter(TestModel.Text(StaticProjectParameters.cpvMaterialCodeGUID, "00000000-0"));
            var beam = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            beam.AddParameter(TestModel.Text(StaticProjectParameters.cpvMaterialCodeGUID, "44212000-5"));
            // 6 m given in feet. The row's 216.6 kg over 6 m is 36.1 kg per metre, and 9097.2 /
            // 216.6 is 42 per kg.
            beam.AddParameter(TestModel.Number(BuiltInParameter.INSTANCE_LENGTH_PARAM, 6 / 0.3048));
            // No length and no geometry: the BH_Length parameter gives the length.
            var bhBeam = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            bhBeam.AddParameter(TestModel.Text(StaticProjectParameters.cpvMaterialCodeGUID, "44212000-5"));
            bhBeam.AddParameter(new Parameter("BH_Length", StorageType.Double, 6 / 0.3048));
            // Added after loading and before the rows are built, with no price set.
            classifier.data.Add(new ModelCpvClassifier { Code = "44999999-9", Unit = "m3" });
            var unpriced = model.Add(new Floor(), BuiltInCategory.OST_Floors);
            unpriced.AddParameter(TestModel.Text(StaticProjectParameters.cpvMaterialCodeGUID, "44999999-9"));
            // 1 ft3 of volume; with a price of 0 the cost is 0 whatever the volume.
            unpriced.AddParameter(TestModel.Number(BuiltInParameter.HOST_VOLUME_COMPUTED, 1));

            var rows = ElementUtilsPlatforms.GetAllElementsPlatforms(new List<Element> { floor, unknown, beam, bhBeam, unpriced }, classifier);
            var row = rows[0];

            // PerentGroup is the property's name as it stands.
            Assert.Equal(("Platform A", "Deck", "New Construction"), (row.PerentGroup, row.SubGroup, row.Phase));
            Assert.Equal(2, row.VolumePerUnit, 6);
            Assert.Equal(3200, row.PricePerUnit);
            Assert.Equal(6400, row.Cost);
            // Steel is weighed per metre of length and priced per kilogram.
            Assert.Equal(("kg", 216.6, 9097.2), (rows[1].Unit, rows[1].VolumePerUnit, rows[1].Cost));
            Assert.Equal((216.6, 9097.2), (rows[2].VolumePerUnit, rows[2].Cost));
            // An entry with no price gives a row priced at 0.
            Assert.Equal((0.0, 0.0), (rows[3].PricePerUnit, rows[3].Cost));
        }
    }
}
