// Stand-in for UnityEngine.Touch: one finger on the screen, as the host gives it to Input.SetTouches.
namespace UnityEngine
{
	public struct Touch
	{
		public Touch(Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}

		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
}
