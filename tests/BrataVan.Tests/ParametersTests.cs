/*
 * Checks the static helpers that read quantities, prices, CPV codes, levels, marks and
 * descriptions from Revit elements built in an in-memory TestModel. Each test adds levels, types
 * and elements with hand-set parameters, then compares a helper's result with a value worked out
 * by hand. Lengths and volumes are set in feet and expected in metres. Several tests write
 * Settings.Default, which the helpers read, and not all of them put the values back.
 */
using System.Linq;
using Autodesk.Revit.DB;
using BrataVan.Filters;
using BrataVan.Models;
using BrataVan.Properties;
using BrataVan.Services.Parameters;
using Xunit;

namespace BrataVan.Tests
{
    public class ParametersTests
    {
        /// <summary>
        /// Metres per foot: expected lengths are feet times this, and expected volumes are cubic
        /// feet times its cube.
        /// </summary>
        private const double Foot = 0.3048;

        [Fact]
        public void ColumnLengthBetweenTwoLevelsCountsBothOffsets()
        {
            var model = new TestModel();
            var level1 = model.Add(new Level { Name = "L1", Elevation = 0 });
            var level2 = model.Add(new Level { Name = "L2", Elevation = 12 });
            var column = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralColumns);
            // Length = (12 + (-2)) - (0 + 1) = 9 ft, which is 2.7432 m.
            column.AddParameter(TestModel.Id(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, level1.Id));
            column.AddParameter(TestModel.Id(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, level2.Id));
            column.AddParameter(TestModel.Number(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 1));
            column.AddParameter(TestModel.Number(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, -2));

            // From 1 ft above L1 to 2 ft below L2.
            Assert.Equal(9 * Foot, GetVolume.GetColumnLength(column), 6);
        }

        [Fact]
        public void PileLengthIsTheDistanceBetweenItsOffsets()
        {
            var model = new TestModel();
            var pile = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFoundation);
            // No levels are set, so the expected length is top offset minus base offset: -2 -
            // (-10) = 8 ft, 2.4384 m.
            pile.AddParameter(TestModel.Number(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, -10));
            pile.AddParameter(TestModel.Number(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, -2));

            Assert.Equal(8 * Foot, GetVolume.GetPileLength(pile), 6);
        }

        [Fact]
        public void GeometryVolumeAddsPositiveSolidsOfElementAndSymbol()
        {
            var model = new TestModel();
            var element = model.Add(new FamilyInstance(), BuiltInCategory.OST_GenericModel);
            var symbolGeometry = new GeometryElement(new GeometryObject[] { new Solid { Volume = 2 }, new Solid { Volume = 0 } });
            // The element's own solid gives 3 and the symbol geometry reached through the
            // GeometryInstance gives 2, so the total is 5; the zero-volume solid adds nothing.
            element.Geometry = new GeometryElement(new GeometryObject[] { new Solid { Volume = 3 }, new GeometryInstance(symbolGeometry) });

            // This result stays in cubic feet; GetVolumeComputed below is expected in cubic
            // metres, 5 × 0.3048³ ≈ 0.1416.
            Assert.Equal(5, GetVolume.GetElementVolumeFromGeometry(element), 6);
            // A family without a host volume parameter gives its geometry's volume.
            Assert.Equal(5 * Foot * Foot * Foot, GetVolume.GetVolumeComputed(element), 6);
        }

        /// <summary>
        /// Columns are user currency, rate source, item currency, price and expected price. With
        /// the rates below: 10 USD × 41.5 = 415 UAH; 10 EUR × 45 = 450 UAH; 415 UAH / 41.5 = 10
        /// USD; 11 USD / 1.1 = 10 EUR. An item already in the user's currency is only rounded to
        /// two places, 7.777 to 7.78. GBP, which no rate covers, is expected to give 0.
        /// </summary>
        [Theory]
        [InlineData("UAH", "BankCurrency", "USD", 10, 415)]
        [InlineData("UAH", "UserCurrency", "EUR", 10, 450)]
        [InlineData("USD", "BankCurrency", "UAH", 415, 10)]
        [InlineData("EUR", "UserCurrency", "USD", 11, 10)]
        [InlineData("EUR", "BankCurrency", "EUR", 7.777, 7.78)]
        [InlineData("GBP", "BankCurrency", "UAH", 10, 0)]
        public void PriceIsConvertedToTheUserCurrencyWithTheChosenRates(string userCurrency, string rateSource, string currency, double price, double expected)
        {
            // These are global settings read by the helper, so every row sets all of them again.
            Settings.Default.UserCurrency = userCurrency;
            Settings.Default.CurrentRateBankOrUser = rateSource;
            Settings.Default.CurrentRateBankUAHtoUSD = 41.5;
            Settings.Default.CurrentRateUserUAHtoEUR = 45;
            Settings.Default.CurrentRateBankUSDtoUAH = 41.5;
            Settings.Default.CurrentRateUserEURtoUSD = 1.1;

            var item = new ModelCpvClassifier { Price = price, Currency = currency };

            Assert.Equal(expected, GetPrice.CurrentCurrency(item), 6);
        }

        [Fact]
        public void BudgetPriceWinsWhenBudgetClassifierIsOn()
        {
            Settings.Default.UserCurrency = "USD";
            Settings.Default.CurrencyExchangeRate = 40;
            var material = new ModelCpvClassifier.MaterialsForService { Price = 80, CompanyPriceUAH = 400 };

            // With the budget classifier on, the company price is expected: 400 UAH / 40 = 10 USD.
            // With it off, the plain price: 80 / 40 = 2.
            Settings.Default.BudgetClassifier = true;
            Assert.Equal(10, GetPrice.CurrentCurrencyBudget(material));
            Settings.Default.BudgetClassifier = false;
            Assert.Equal(2, GetPrice.CurrentCurrencyBudget(material));
            // Puts the currency back to UAH; BudgetClassifier is left false.
            Settings.Default.UserCurrency = "UAH";
        }

#pragma warning disable CS0612
        [Fact]
        public void CpvCodeIsReadFromTheInstanceThenFromItsType()
        {
            var model = new TestModel();
            // The same GUID is set on the type and on the instance; while the instance value holds
            // text, it wins.
            var guid = StaticProjectParameters.cpvWorkCodeGUID;
            var wallType = model.Add(new WallType { Kind = WallKind.Basic });
            wallType.AddParameter(TestModel.Text(guid, "45262311-4"));
            // A second type parameter with a different value sits beside the GUID one; the
            // expected results show the lookup never returns it.
            wallType.AddParameter(new Parameter("Assembly Code", StorageType.String, "B2010", BuiltInParameter.UNIFORMAT_CODE));
            var wall = model.Add(new Wall { TypeId = wallType.Id, WallType = wallType }, BuiltInCategory.OST_Walls);
            var instanceCode = wall.AddParameter(TestModel.Text(guid, "45262210-6"));

            Assert.Equal("45262210-6", GetCpvCode.GetParameterValueTypeOrInstance(wall, guid));
            // A value of only spaces counts as missing, so the type's code is returned instead.
            instanceCode.Set("  ");
            Assert.Equal("45262311-4", GetCpvCode.GetParameterValueTypeOrInstance(wall, guid));

            wall.AddParameter(new Parameter("CPV.Material.Code(AllplanAttributes)", StorageType.String, "44111000-1"));
            wall.AddParameter(new Parameter("CPV_Code", StorageType.String, "44212000-5"));
            // With null, the value of the parameter added first is expected; passing "CPV_Code"
            // selects the other one.
            Assert.Equal("44111000-1", GetCpvCode.GetParameterFromALLPLAN(wall, null));
            Assert.Equal("44212000-5", GetCpvCode.GetParameterFromALLPLAN(wall, "CPV_Code"));
        }
#pragma warning restore CS0612

        [Fact]
        public void ElementLevelIsItsBaseLevel()
        {
            var model = new TestModel();
            var level1 = model.Add(new Level { Name = "Level 1", Elevation = 0 });
            var level2 = model.Add(new Level { Name = "Level 2", Elevation = 10 });
            // LevelId and the base constraint point at Level 1 while the top constraint points at
            // Level 2; the expected name is the base's.
            var wall = model.Add(new Wall { LevelId = level1.Id }, BuiltInCategory.OST_Walls);
            wall.AddParameter(TestModel.Id(BuiltInParameter.WALL_BASE_CONSTRAINT, level1.Id));
            wall.AddParameter(TestModel.Id(BuiltInParameter.WALL_HEIGHT_TYPE, level2.Id));

            Assert.Equal("Level 1", GetLevel.GetLevelNameFromElement(wall));
            var unconnected = model.Add(new Wall { LevelId = level1.Id }, BuiltInCategory.OST_Walls);
            // An unconnected top, given as InvalidElementId, does not change the result.
            unconnected.AddParameter(TestModel.Id(BuiltInParameter.WALL_HEIGHT_TYPE, ElementId.InvalidElementId));
            Assert.Equal("Level 1", GetLevel.GetLevelNameFromElement(unconnected));
            // A base offset is no level name.
            var family = model.Add(new FamilyInstance { LevelId = level2.Id }, BuiltInCategory.OST_GenericModel);
            family.AddParameter(TestModel.Number(BuiltInParameter.WALL_BASE_OFFSET, 1.5));
            Assert.Equal("Level 2", GetLevel.GetLevelNameFromElement(family));
        }

        [Fact]
        public void MulticategoryFilterKeepsClassifiedInstancesOnly()
        {
            var model = new TestModel();
            var guid = StaticProjectParameters.cpvMaterialCodeGUID;
            var floorType = model.Add(new FloorType());
            floorType.AddParameter(TestModel.Text(guid, "44111000-1"));
            var floor = model.Add(new Floor { TypeId = floorType.Id }, BuiltInCategory.OST_Floors);
            var beam = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            beam.AddParameter(TestModel.Text(guid, "44212000-5"));
            var empty = model.Add(new FamilyInstance(), BuiltInCategory.OST_GenericModel);
            empty.AddParameter(TestModel.Text(guid, ""));

            // Only the GUID is passed; the expected list shows the filter searches the model built
            // above across categories.
            var found = FilterMulticategory.GetElementsFromMulticategories(guid);

            // The floor qualifies through its type's code, the beam through its own, and the
            // element with an empty code is left out; the expected order is the order they were
            // added.
            Assert.Equal(new[] { floor.Id, beam.Id }, found.Select(e => e.Id));
        }

#pragma warning disable CS0612
        [Fact]
        public void PieceConsumptionWithoutWorkFollowsTheFamilyParameter()
        {
            var model = new TestModel();
            var wall = model.Add(new Wall(), BuiltInCategory.OST_Walls);
            wall.AddParameter(TestModel.Text(StaticProjectParameters.cpvWorkCodeGUID, "45262500-6"));
            wall.AddParameter(new Parameter("Area", StorageType.Double, 20.0, BuiltInParameter.HOST_AREA_COMPUTED));
            wall.AddParameter(new Parameter("Volume", StorageType.Double, 5.0, BuiltInParameter.HOST_VOLUME_COMPUTED));
            // The work is not in the service list, so the piece material's consumption follows the
            // parameter chosen for the family.
            Settings.Default.SerializedClassifierService = @"{""data"":[{""Code"":""45111200-0"",""Unit"":""m3""}]}";
            var brick = new ModelCpvClassifier { Unit = "pcs", ConsumptionPer1m2 = 52, ConsumptionPer1m3 = 400 };

            // FamilyParameterName decides the consumption: Area gives the per-m2 figure 52, Volume
            // the per-m3 figure 400, and any other name, or no material, gives 1.
            Settings.Default.FamilyParameterName = "Area";
            Assert.Equal(52, GetUnit.GetMaterialPerUnitFromClassifier(wall, brick));
            Settings.Default.FamilyParameterName = "Volume";
            Assert.Equal(400, GetUnit.GetMaterialPerUnitFromClassifier(wall, brick));
            Settings.Default.FamilyParameterName = "Comments";
            Assert.Equal(1, GetUnit.GetMaterialPerUnitFromClassifier(wall, brick));
            Assert.Equal(1, GetUnit.GetMaterialPerUnitFromClassifier(wall, null));
        }
#pragma warning restore CS0612

        [Fact]
        public void ParameterPickerListsTheNumberParametersOfInstanceAndType()
        {
            var model = new TestModel();
            var symbol = model.Add(new FamilySymbol());
            symbol.AddParameter(new Parameter("Width", StorageType.Double, 0.5));
            symbol.AddParameter(new Parameter("Type Mark", StorageType.String, "A"));
            var column = model.Add(new FamilyInstance { Name = "Column 400", TypeId = symbol.Id, Symbol = symbol }, BuiltInCategory.OST_Columns);
            column.AddParameter(new Parameter("Length", StorageType.Double, 3.0));

            // Length comes from the instance and Width from its type. Type Mark is left out
            // because it is text, and instance parameters are expected before type ones.
            var entries = new ElementParameterService().GetDoubleParametersFromFamily(column, new ModelCpvClassifier { Unit = "m", DescriptionEN = "Column" });

            Assert.Equal(new[] { "Length", "Width" }, entries.Select(e => e.ParameterName));
            // Every entry repeats the instance's Name and the classifier item's Unit and English
            // description.
            Assert.All(entries, e => Assert.Equal(("Column 400", "m", "Column"), (e.FamilyName, e.NeedCpvUnit, e.NeedCpvDescripton)));
        }

        [Fact]
        public void RebarMarkIsItsHostsMark()
        {
            var model = new TestModel();
            var beam = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            beam.AddParameter(new Parameter("Mark", StorageType.String, "B-12", BuiltInParameter.ALL_MODEL_MARK));
            // The rebar has no Mark of its own; its mark is expected to come from the host named
            // by HostId.
            var rebar = model.Add(new Autodesk.Revit.DB.Structure.Rebar { HostId = beam.Id }, BuiltInCategory.OST_Rebar);

            Assert.Equal("B-12", GetMark.GetElementMark(beam));
            Assert.Equal("B-12", GetMark.GetElementMark(rebar));
            var shape = model.Add(new DirectShape(), BuiltInCategory.OST_GenericModel);
            // An element with neither a Mark parameter nor a host gives an empty string, not null.
            Assert.Equal("", GetMark.GetElementMark(shape));
        }

        [Fact]
        public void MissingUkrainianDescriptionGivesEmptyText()
        {
            // Both settings are global; finally puts them back even when an assertion fails, so
            // later tests see English and Online.
            Settings.Default.ClassifierLanguage = "Українська";
            try
            {
                Settings.Default.ClassifierSource = "Reserve Offline";
                // In both sources, an item with only an English description is expected to give
                // empty text, with no fallback to English.
                Assert.Equal("", GetDescription.ClassifierLanguage(new ModelCpvClassifier { DescriptionEN = "Brick" }));
                Settings.Default.ClassifierSource = "Online";
                Assert.Equal("", GetDescription.ClassifierLanguage(new ModelCpvClassifier { DescriptionEN = "Brick" }));
                Assert.Equal("", GetDescription.ClassifierLanguageDescriptionForRelatedMaterial(new ModelCpvClassifier.MaterialsForService()));
            }
            finally
            {
                Settings.Default.ClassifierLanguage = "English";
                Settings.Default.ClassifierSource = "Online";
            }
        }
    }
}
