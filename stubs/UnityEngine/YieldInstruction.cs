// Stand-in for UnityEngine.YieldInstruction: what a coroutine may wait for.
namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual void Started()
		{
		}

		internal virtual bool KeepWaiting()
		{
			return false;
		}
	}
}
