/*
 * Deserializes JSON with case-insensitive property names, turning any exception, including null
 * input, into false with a default value.
 */
using System.Text.Json;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class JsonUtils
    {
        public static bool TryParseJson<T>(string jsonStr, out T json)
        {
            try
            {
                JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                json = JsonSerializer.Deserialize<T>(jsonStr, options);
            }
            catch
            {
                json = default(T);
                return false;
            }

            return true;
        }
    }
}
