/*
 * Cache entry that is saved in settings and sent to the page as JSON. FilePath is rebuilt from
 * FileName, and LastUseDate controls expiry.
 */
using System;
using Cirrious.CrossCore;
using System.Xml.Serialization;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.DownloadCache;
using Newtonsoft.Json;

namespace SellaRo.Core
{
    public class LocalImage
    {
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("lastUseDate")]
        public DateTime LastUseDate { get; set; }
    }
}
