/*
 * Collect yields pairs of a string key and an unsigned 64-bit value, one at a time.
 */
using System.Collections.Generic;


namespace TelneMex.Tools.AssetsCollector
{
	public interface IAssetsCollector
	{
		IEnumerator<KeyValuePair<string, ulong>> Collect();
	}
}
