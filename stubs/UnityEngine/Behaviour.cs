// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				bool wasOn = EngineHost.IsEnabledAndActive(this);
				m_enabled = value;
				EngineHost.EnabledChanged(this, wasOn);
			}
		}
	}
}
