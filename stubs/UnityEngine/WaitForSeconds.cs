// Stand-in for UnityEngine.WaitForSeconds: a coroutine waits until that much game time has passed.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		private float m_seconds;
		private float m_until;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}

		internal override void Started()
		{
			m_until = Time.time + m_seconds;
		}

		internal override bool KeepWaiting()
		{
			return Time.time < m_until;
		}
	}
}
