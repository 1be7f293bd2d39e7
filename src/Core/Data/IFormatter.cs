using System;
using System.IO;
using JetBrains.Annotations;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Writes and reads one stored object of a storage type.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// The file extension for the type, or null for none.
        /// </summary>
        [CanBeNull]
        string GetPreferredExtension([NotNull] Type type);

        void Serialize([NotNull] Stream stream, [NotNull] object value, [NotNull] Type type);

        TValue Deserialize<TValue>([NotNull] Stream stream, [CanBeNull] Type type);
    }
}
