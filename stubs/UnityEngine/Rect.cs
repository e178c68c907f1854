// Stand-in for UnityEngine.Rect: an axis-aligned 2D rectangle given by position and size.
namespace UnityEngine
{
	public struct Rect
	{
		private float m_x;
		private float m_y;
		private float m_width;
		private float m_height;

		public Rect(float x, float y, float width, float height)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		internal float x
		{
			get { return m_x; }
			set { m_x = value; }
		}

		internal float y
		{
			get { return m_y; }
			set { m_y = value; }
		}

		internal float width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		internal float height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		// Setting xMin or yMin keeps the opposite edge where it was.
		public float xMin
		{
			get { return m_x; }
			set
			{
				float oldMax = xMax;
				m_x = value;
				m_width = oldMax - m_x;
			}
		}

		public float yMin
		{
			get { return m_y; }
			set
			{
				float oldMax = yMax;
				m_y = value;
				m_height = oldMax - m_y;
			}
		}

		public float xMax
		{
			get { return m_x + m_width; }
			set { m_width = value - m_x; }
		}

		public float yMax
		{
			get { return m_y + m_height; }
			set { m_height = value - m_y; }
		}
	}
}
