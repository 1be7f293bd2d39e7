namespace TelneMex.SlideElements
{
    /// <summary>
    /// An element posed by the time within its slide.
    /// </summary>
    public interface ITimeControlled
    {
        void SetTime(float relativeTime, float totalTime);
    }
}
