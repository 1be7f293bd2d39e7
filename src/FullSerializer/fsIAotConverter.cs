using System;

namespace FullSerializer
{
    /// <summary>
    /// Represents an AOT converter for serialization and deserialization in full ahead-of-time compilation (AOT) environments. 
    /// AOT environments, such as iOS and consoles where dynamic code execution is not permitted, will need an instance
    /// of this for all objects that fsConfig.SupportsAotCompilation returns true for.
    /// 
    /// AOT converters must be registered within the fsGlobalConfig.AotCompilationManager instance.
    /// </summary>
    public interface fsIAotConverter {
        /// <summary>
        /// Gets the model type this converter supports. AotCompilationManager will query the ModelType property to
        /// get the converter for a given field.
        /// </summary>
        Type ModelType { get; }

        /// <summary>
        /// Gets information about this converter so it can be uniquely identified. This is important because
        /// AOT converters are generally one-per-type. If they have changed significantly in a new code drop but
        /// the AOT converter was not updated, we should do the right thing.
        /// </summary>
        fsAotVersionInfo VersionInfo { get; }
    }
}
