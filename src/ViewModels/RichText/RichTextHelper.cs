/*
 * Static access to the rich text generator, parser and caret support. Each one can be replaced
 * through its setter. Any that is still unset falls back to a single shared
 * SimpleRichTextGenerator.
 */
using TelneMex.Models.RichText;
using JetBrains.Annotations;

namespace TelneMex.ViewModels.RichText
{
	public static class RichTextHelper
	{
	    private static IRichTextGenerator _generator;
		private static IRichTextParser _parser;
		private static IRichTextCaretSupport _caretSupport;

		[NotNull]
	    public static IRichTextGenerator Generator
	    {
            // If the field is null, InitDefaults fills every empty slot and returns the default
            // instance, which then serves this read.
            get { return _generator ?? InitDefaults(); }
		    [UsedImplicitly]
            set { _generator = value; }
		}

		[NotNull]
		public static IRichTextParser Parser
		{
		    get { return _parser ?? InitDefaults(); }
			[UsedImplicitly]
			set { _parser = value; }
		}
	    
	    [NotNull]
	    public static IRichTextCaretSupport CaretSupport
	    {
		    get { return _caretSupport ?? InitDefaults(); }
		    [UsedImplicitly]
		    set { _caretSupport = value; }
	    }

		private static SimpleRichTextGenerator InitDefaults()
		{
			// One instance fills all empty slots, so the default generator, parser and caret
			// support are the same object. Slots already set are left alone.
			var defaultImplementation = new SimpleRichTextGenerator();
			
			if (_generator == null)
			{
			    Generator = defaultImplementation;
			}
			
			if (_parser == null)
			{
			    Parser = defaultImplementation;
			}
			
		    if (_caretSupport == null)
		    {
			    CaretSupport = defaultImplementation;
		    }
		    
		    return defaultImplementation;
		}
	}
}
