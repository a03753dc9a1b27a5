// Stand-in for the PlayFab SDK's PlayFab.Json.JsonObject: a JSON object as a dictionary of values.
using System.Collections.Generic;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
    }
}
