/*
 * Checks that the material and service classifier commands turn each classifier entry into a
 * reserve-list row that keeps its id and code and takes the description in the language the
 * settings pick. The settings are static and shared, so the test sets them first and puts them
 * back in a finally block.
 */
using System.Collections.Generic;
using BrataVan.Commands.ClassifierMaterial;
using BrataVan.Commands.ClassifierService;
using BrataVan.Models;
using BrataVan.Properties;
using Xunit;

namespace BrataVan.Tests
{
    /// <summary>
    /// The rows that the classifier commands give the reserve list windows.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ReserveListItemsCarryIdCodeAndTheDescriptionInTheChosenLanguage()
        {
            var classifier = new ModelElementJson
            {
                data = new List<ModelCpvClassifier>
                {
                    new ModelCpvClassifier { _id = "m1", Code = "44111000-1", DescriptionUA = "Цегла", DescriptionEN = "Brick" }
                }
            };
            Settings.Default.ClassifierSource = "Reserve Offline";
            try
            {
                // Assert.Single fails unless the one entry gives exactly one row.
                var material = Assert.Single(ClassifierMaterialCommand.GetMaterialItems(classifier));
                Assert.Equal(("m1", "44111000-1", "Brick"), (material._id, material.Code, material.Description));

                // Switching to Українська makes the next call take DescriptionUA instead of
                // DescriptionEN.
                Settings.Default.ClassifierLanguage = "Українська";
                var service = Assert.Single(ClassifierWorkCommand.GetServiceItems(classifier));
                Assert.Equal(("m1", "44111000-1", "Цегла"), (service._id, service.Code, service.Description));
            }
            finally
            {
                // The finally block restores English and Online so later tests start from them
                // even when an assertion fails.
                Settings.Default.ClassifierLanguage = "English";
                Settings.Default.ClassifierSource = "Online";
            }
        }
    }
}
