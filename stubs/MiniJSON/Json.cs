// Stand-in for the MiniJSON library (MiniJSON.Json): parsing and writing handed on to System.Text.Json.
namespace MiniJSON
{
    public static class Json
    {
    }
}
