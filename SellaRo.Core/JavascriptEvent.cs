/*
 * JSON shape of a call from the page: "name" selects the function and "event" holds its
 * parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaRo.Core
{
    public class JavascriptEvent
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("event")]
        public IDictionary<string, object> Parameters { get; set; }
    }
}
