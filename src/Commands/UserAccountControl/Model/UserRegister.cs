namespace BrataVan.Commands.UserAccountControl.Model
{
    /// <summary>
    /// Body of the register request; the lower-case names are the JSON field names.
    /// </summary>
    public class UserRegister
    {
        public string name { get; set; }
        public string lastName { get; set; }
        public string company { get; set; }
        public string jobRole { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string password { get; set; }
    }
}
