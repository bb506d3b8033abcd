namespace BrataVan.Commands.UserParameters.Models
{
    /// <summary>
    /// The parameter the user chose to give a family's quantity, stored in the JSON beside the
    /// model.
    /// </summary>
    public class SelectedParameterForFamily
    {
        public string FamilyName { get; set; }
        public string SelectedParameterName { get; set; }
        public string CpvNeedUnit { get; set; }
        public string CpvNeedDescription { get; set; }
    }
}
