/*
 * Gives one shared formatter manager through CurrentContext. The manager picks a formatter by
 * type: Texture2D and its subclasses get the texture formatter, and every other type gets the JSON
 * formatter.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// The formatters containers use: Texture2D is stored as PNG, everything else as JSON.
    /// </summary>
    public class Context
    {
        [NotNull]
        public static Context CurrentContext { get; } = new Context();

        [NotNull]
        public FormatterManager CurrentFormatterManager { get; } = new FormatterManager();
    }

    public class FormatterManager
    {
        private readonly IFormatter _textureFormatter = new TextureFormatter();
        private readonly IFormatter _jsonFormatter = new JsonFormatter();

        [NotNull]
        public IFormatter Get([NotNull] Type type)
        {
            // IsAssignableFrom also matches subclasses, so a type derived from Texture2D gets the
            // texture formatter too.
            return typeof(Texture2D).IsAssignableFrom(type) ? _textureFormatter : _jsonFormatter;
        }
    }
}
