namespace BrataVan.Commands.ClassifierOnline.Model
{
    /// <summary>
    /// One service row of the online classifier list: the code and description written to the
    /// element's CPV parameters.
    /// </summary>
    public class ClassifierServiceItem
    {
        public string _id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
