/*
 * Models a classifier response for materials: a status string plus a list of material elements.
 */
using BrataVan.Commands.ClassifierMaterial.Model;
using System.Collections.Generic;

namespace BrataVan.Services.Classifier
{
    public class ClassifierResponseMaterials
    {
        public string Status { get; set; }
        public List<ClassifierMaterialElements> Data { get; set; }
    }
}
