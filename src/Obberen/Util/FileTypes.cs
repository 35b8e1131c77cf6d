namespace Obberen.Util
{
    /// <summary>
    /// The kind of file dialog FileHelpers.GetFilename shows.
    /// </summary>
    enum FileTypes
    {
        Save,
        Open,
    }
}
