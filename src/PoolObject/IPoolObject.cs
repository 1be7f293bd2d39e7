/*
 * Pooled object contract: a covariant group key, a creation hook and push callbacks.
 */
namespace TelneMex.PoolObject
{
	public interface IPoolObject<out T>
	{
		T	Group		{ get; }

		void Create		();

		void OnPush		();
		void FailedPush	();
	}
}
