using System.Collections.Generic;

namespace BrataVan.Commands.AddProject.Models
{
    /// <summary>
    /// A project as sent to the web service: its title and its material and service rows.
    /// </summary>
    public class ProjectModel
    {
        public string Title { get; set; }
        public List<ProjectMaterials> Materials { get; set; }
        public List<ProjectServices> Services { get; set; }
    }

    /// <summary>
    /// One material line under a service as sent to the web service: consumption per unit of work
    /// and the unit price.
    /// </summary>
    public class ProjectMaterials
    {
        public string _id { get; set; }
        public string Code { get; set; }
        public double ConsumptionInProject { get; set; }
        public double PriceInProject { get; set; }
    }

    /// <summary>
    /// One main work row as sent; PriceInProject carries the row's work cost, Materials its child
    /// rows.
    /// </summary>
    public class ProjectServices
    {
        public string _id { get; set; } 
        public string Code { get; set; }
        public double PriceInProject { get; set; }
        public List<ProjectMaterials> Materials { get; set; }
    }
}
