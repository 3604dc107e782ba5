/*
 * Fetches version.json through an HttpClient from the factory in the Prism container and
 * deserializes it into a list of version entries.
 */
using System.Collections.Generic;
using System.Net.Http;
using Common.Models;
using ViewModule.Extensions;
using Prism.Ioc;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace ViewModule.Utils
{
    public class VersionUtil
    {
        public static async Task<List<VersionCompair>?> VersionCompairAsync()
        {
            var factory = ContainerLocator.Container.Resolve<IHttpClientFactory>();
            if(factory is null) return null;

            var data = await factory.CreateClient().FetchContentAsync("Config/version.json", "windows-zip");
            // Null or empty content returns null without attempting deserialization.
            return !string.IsNullOrEmpty(data) ? JsonConvert.DeserializeObject<List<VersionCompair>>(data) : null;
        }
    }
}
