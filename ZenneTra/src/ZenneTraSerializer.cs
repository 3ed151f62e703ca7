using Newtonsoft.Json;

// The Creator's JSON form of its data (Json.NET with its default settings, the form the player reads).
public static class ZenneTraSerializer
{
    public static string Serialize(object data)
    {
        return JsonConvert.SerializeObject(data);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}
