namespace Obberen.Util
{
    /// <summary>
    /// The sites SearchEngine.Search can search directly.
    /// </summary>
    public enum SearchType
    {
        eBay,
        Facebook,
        Google,
        GoogleImages,
        GoogleMaps,
        IMDB,
        LinkedIn,
        Reddit,
        Twitter,
        Wikipedia,
        Yelp,
        YouTube,
    }
}
