public class ProfilerRecording
{
}
