/*
 * Declares the contract for a named message that has an action URL and serializes itself through
 * GUtJsSerializer.
 */
namespace GLib
{
    public interface GUtMsg
    {
        string MsgName { get; }

        string ActionUrl { get; }

        bool Serialize(GUtJsSerializer serial);
    }
}
