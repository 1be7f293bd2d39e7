/*
 * Design cell that is configured by a key and a pattern name and has a settable thumbnail.
 */
namespace TelneMex.UI.DesignSettings 
{ 
	public interface IDesignCell 
	{
        void Configure(string key, string patternName);
        void SetThumbnail(UnityEngine.Texture2D texture);
	}
}
