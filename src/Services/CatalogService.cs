/*
 * Downloads the catalog from the backend and deserializes the JSON body into a CatalogResponse.
 */
using Beldetro.Models;
using System.Net.Http.Json;
using System.Text.Json;

namespace Beldetro.Services;

public class CatalogService
{
    private readonly HttpClient _httpClient;

    public CatalogService()
    {
        _httpClient = new HttpClient();
    }

    public async Task<CatalogResponse?> GetCatalogAsync()
    {
        string url = AppSettings.ApiUrl + "getCatalog.php";

        // Non-success status codes and network errors throw here and propagate to the caller.
        var response = await _httpClient.GetStringAsync(url);
        return JsonSerializer.Deserialize<CatalogResponse>(response);
    }
}
