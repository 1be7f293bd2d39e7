using JetBrains.Annotations;

namespace TelneMex.UI
{
	/// <summary>
	/// Input with a non-null pattern string that can be enabled or disabled.
	/// </summary>
	public interface IPatternInput
	{
		[NotNull] string	Pattern		{ get; set; }

		void				SetEnable	(bool value);
	}
}
