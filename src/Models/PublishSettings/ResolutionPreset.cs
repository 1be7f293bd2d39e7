/*
 * Resolution presets in two forms: a read-only one fixed entirely in its constructor, and an
 * editable subclass whose Width and Height can change after construction. Both derive
 * SaveAspectRatio from the ratio passed in.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Models.PublishSettings
{
    /// <inheritdoc />
    public class ResolutionPreset
        : IResolutionPreset
    {
        public ResolutionPreset(string name, int width, int height, float aspectRatio)
        {
            Name = name;
            Width = width;
            Height = height;
            AspectRatio = aspectRatio;
            // A zero ratio means there is no ratio to keep: 0f gives false, while 1f or 1.7777778f
            // gives true. Mathf.Approximately absorbs tiny float error.
            SaveAspectRatio = !Mathf.Approximately(aspectRatio, 0f);
        }

        #region IResolutionPreset members

        /// <inheritdoc />
        public string Name { get; private set; }

        /// <inheritdoc />
        public int Width { get; private set; }

        /// <inheritdoc />
        public int Height { get; private set; }

        /// <inheritdoc />
        public float AspectRatio { get; private set; }

        /// <inheritdoc />
        public bool SaveAspectRatio { get; private set; }

        #endregion // IResolutionPreset members
    }

    /// <inheritdoc cref="IResolutionPresetMutable" />
    /// <remarks>
    ///    Since mutable interface inherits the main one the resulting class will be the same.
    /// </remarks>
    /// <seealso cref="IResolutionPresetMutable" />
    /// <seealso cref="IResolutionPreset" />
    public class ResolutionPresetEditable
        : ResolutionPreset
        , IResolutionPresetMutable
    {
        public ResolutionPresetEditable(string name, int width, int height, float aspectRatio)
            : base(name, width, height, aspectRatio)
        {
            // The new Width and Height hide the base ones, so the base constructor filled only the
            // hidden pair; later edits change these, and the base values keep the constructor's
            // numbers.
            Width = width;
            Height = height;
        }

        #region IResolutionPresetMutable members

        /// <inheritdoc />
        public new int Width { get; set; }

        /// <inheritdoc />
        public new int Height { get; set; }

        #endregion // IResolutionPresetMutable members
    }
}
