using System.Diagnostics;

// A named stopwatch for MProfile. Each Start/Stop pair adds its elapsed time to Seconds and one
// to Count; Reset clears both for the next interval.
public class ProfilerRecording
{
	public string id;
	private Stopwatch m_Watch = new Stopwatch();
	private int m_iCount;

	public ProfilerRecording(string id)
	{
		this.id = id;
	}

	public float Seconds
	{
		get { return (float)m_Watch.Elapsed.TotalSeconds; }
	}

	public int Count
	{
		get { return m_iCount; }
	}

	public void Start()
	{
		m_Watch.Start();
	}

	// A Stop without a running Start adds nothing.
	public void Stop()
	{
		if (!m_Watch.IsRunning)
			return;
		m_Watch.Stop();
		m_iCount++;
	}

	public void Reset()
	{
		m_Watch.Reset();
		m_iCount = 0;
	}
}
