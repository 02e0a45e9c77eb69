/*
 * Fixed build settings. BuildType always returns PROD. AppHelpers passes the server-list and help
 * URLs to the page. The sender ids and insights key are public static fields, so any code can
 * reassign them.
 */
using System;

namespace SellaRo.Core
{
	public static class Constants
	{
        public static BuildType BuildType
        {
            get
            {
                return BuildType.PROD;
            }
        }

        public static string ServersUrl
        {
            get
            {
                return "https://files.example/servers.json";
            }
        }

        public static string HelpUrl = "http://help.example/";  

        public static string DevHtmlAddress
        {
            get
            {
                // Any read of this property throws NotSupportedException.
                throw new NotSupportedException("DevHtmlAddress is only for DEV builds");
            }
        }

        public static string[] GcmSenderIds = {"YOUR_GCM_SENDER_ID"};
        public static string XamarinInsightsApiKey = "YOUR_XAMARIN_INSIGHTS_API_KEY";
    }
}
