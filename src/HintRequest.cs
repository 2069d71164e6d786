/// <summary>
/// Handle to a running hint request, checked through isWorking and stopped with StopRequest.
/// </summary>
public interface HintRequest {
	bool isWorking { get; }
	void StopRequest();
}
