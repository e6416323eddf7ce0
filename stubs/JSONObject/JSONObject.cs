// Stand-in for the JSONObject library: the members the game calls, over System.Text.Json.
public class JSONObject
{
}
