/*
 * Opens a web search for a chosen site in the system's default handler. Search picks one of the
 * URL templates by SearchType, escapes the query into its {0} slot and passes the finished URL to
 * Process.Start. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obberen.Util
{
    public static class SearchEngine
    {
        /// <summary>
        /// Each template has one {0} slot. Wikipedia and Google Maps put the query in the URL path,
        /// and the others put it in a query-string parameter.
        /// </summary>
        const string wikipediaSearch = "https://en.wikipedia.org/wiki/{0}";
        const string facebookSearch = @"https://www.facebook.com/search/results/?q={0}";
        const string imdbSearch = @"http://www.imdb.com/find?ref_=nv_sr_fn&q={0}&s=all";
        const string youtubeSearch = @"https://www.youtube.com/results?search_query={0}";
        const string linkedInSearch = @"https://www.linkedin.com/vsearch/p?type=people&keywords={0}&search=Search";
        const string yelpSearch = @"http://www.yelp.com/search?find_desc={0}";
        const string twitterSearch = @"https://twitter.com/search?q={0}&src=typd";
        const string eBaySearch = @"http://www.ebay.com/sch/i.html?_nkw={0}";
        const string googleSearch = @"http://www.google.com/search?q={0}";
        const string googleMapsSearch = @"https://www.google.com/maps/place/{0}";
        const string googleImagesSearch = @"https://www.google.com/search?q={0}&source=lnms&tbm=isch&sa=X&ved=0CAcQ_AUoAWoVChMI7968-Z_bxgIVQRGSCh1rtQII";
        const string redditSearch = @"https://www.reddit.com/search?q={0}";

        public static void Search(SearchType type, string query)
        {
            // Stays null for any SearchType not listed below, and string.Format then throws
            // ArgumentNullException.
            string url = null;
            switch (type)
            {
                case SearchType.eBay:
                    url = eBaySearch;
                    break;
                case SearchType.Facebook:
                    url = facebookSearch;
                    break;
                case SearchType.Google:
                    url = googleSearch;
                    break;
                case SearchType.GoogleImages:
                    url = googleImagesSearch;
                    break;
                case SearchType.GoogleMaps:
                    url = googleMapsSearch;
                    break;
                case SearchType.IMDB:
                    url = imdbSearch;
                    break;
                case SearchType.LinkedIn:
                    url = linkedInSearch;
                    break;
                case SearchType.Reddit:
                    url = redditSearch;
                    break;
                case SearchType.Twitter:
                    url = twitterSearch;
                    break;
                case SearchType.Wikipedia:
                    url = wikipediaSearch;
                    break;
                case SearchType.Yelp:
                    url = yelpSearch;
                    break;
                case SearchType.YouTube:
                    url = youtubeSearch;
                    break;
            }

            // EscapeDataString percent-encodes reserved characters, so "fish & chips" becomes
            // "fish%20%26%20chips" and cannot break the URL structure. A null query becomes a
            // search for the empty string.
            url = string.Format(url, Uri.EscapeDataString(query ?? ""));
            Process.Start(url);
        }

        public static string GetTextVarient(HotKey hk)
        {
            List<string> keys = new List<string>();

            return string.Join(" | ", keys.ToArray());
        }
    }
}
