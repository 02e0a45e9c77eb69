// Stand-in for Xamarin.Insights, an outside service: it only notes that it started.
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Context appContext)
        {
            Android.Device.Show("insights: started");
        }
    }
}
