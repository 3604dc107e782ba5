namespace ViewModule.Extensions;

public static class HttpClientExtension
{
    /// <summary>
    /// Reads the text stored under key in bucket from the file server at the client's base
    /// address, e.g. "http://127.0.0.1:8080/" + "windows-zip/Config/banner.json". Any failure,
    /// an error status included, gives null.
    /// </summary>
    public static async Task<string> FetchContentAsync(this HttpClient client, string key, string bucket)
    {
        try
        {
            using var response = await client.GetAsync($"{bucket}/{key}");
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
