/*
 * Holds one selectable parameter of an element together with the texts the picker window shows for
 * it.
 */
using Autodesk.Revit.DB;

public class GetParameterData
{
    public Element ElementInstance { get; set; }
    public string FamilyName { get; set; }
    public string ParameterName { get; set; }
    public string NeedCpvUnit { get; set; }
    public string NeedCpvDescripton { get; set; }
    public string MessageInWindows { get; set; }
    public string WindowTitle { get; set; }

    /// <summary>
    /// Returns the parameter name, or an empty string when it is unset, so a control that displays
    /// items through ToString shows the name.
    /// </summary>
    public override string ToString()
    {
        return ParameterName ?? string.Empty;
    }
}
