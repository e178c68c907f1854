// Stand-in for UnityEngine.Coroutine: a running IEnumerator, stepped by the engine host once a frame.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_waitingFor;
		internal bool m_done;
		internal int m_frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}

		internal override bool KeepWaiting()
		{
			return !m_done;
		}
	}
}
