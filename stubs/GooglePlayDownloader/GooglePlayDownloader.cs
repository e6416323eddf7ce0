// Stand-in for the store's expansion-file and version plug-in (GooglePlayDownloader): plain; version and paths are settings.
public class GooglePlayDownloader
{
}
