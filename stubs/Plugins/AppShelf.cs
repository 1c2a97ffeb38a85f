// Stand-in for the studio's app-shelf ad module (RenreRia.EmbeddedAdvertising): it keeps the feed address it
// is given and fetches nothing.
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
    public class TallenorAppShelfIconController : MonoBehaviour
    {
        public static TallenorAppShelfIconController SharedController { get; private set; }
        public string FeedUrl { get; private set; }

        public static void InitAd(string url)
        {
            if (SharedController == null) SharedController = new GameObject("App Shelf").AddComponent<TallenorAppShelfIconController>();
            SharedController.FeedUrl = url;
        }
    }
}
