/*
 * Holds the latest peak level the microphone input publishes.
 */
namespace TelneMex.Audio.Record
{
	public class MicrophoneData
	{
		public float LevelMax;
	}
}
