/*
 * Writable video summary: it inherits both IVideoBrief and IContinuousMutable, so Duration gets
 * its setter from the latter, while every other property is redeclared here with a setter and the
 * same nullability annotations.
 */
using JetBrains.Annotations;


namespace TelneMex.Models.Video
{
    public interface IVideoBriefMutable : IVideoBrief, IContinuousMutable
    {
        [NotNull]       new string      Name            { get; set; }

        [NotNull]       new string      VideoId         { get; set; }

        [CanBeNull]     new string      MaskId          { get; set; }

        [CanBeNull]     new string      AudioTrackId    { get; set; }

                        new int         Width           { get; set; }
                        new int         Height          { get; set; }
    }
}
