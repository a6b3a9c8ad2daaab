namespace ActiveReports_Viewer.Classes
{
    /// <summary>
    /// The formats that a view window saves in.
    /// </summary>
    public enum ExportType
    {
        Rdf,
        Pdf,
        Html,
        Rtf,
        Text,
        Tiff,
        Excel
    }
}
