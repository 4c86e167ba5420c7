public partial class AudioPlayerNode
{
	/// <summary>
	/// Moves the connected object's audio to the Position input, in seconds. Like Stop, it does
	/// not continue the flow.
	/// </summary>
	private void SetPosition()
	{
		GetAudioData()?.ChangeTime(m_PositionFloatIn.GetFloat());
	}
}
