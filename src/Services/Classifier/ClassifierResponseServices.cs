/*
 * Models a classifier response for services: a status string plus a list of work elements.
 */
using BrataVan.Commands.ClassifierWork.Model;
using System.Collections.Generic;

namespace BrataVan.Services.Classifier
{
    public class ClassifierResponseServices
    {
        public string Status { get; set; }
        public List<ClassifierWorkElements> Data { get; set; }
    }
}
