// Stand-in for UnityEngine.SystemLanguage: the languages Application.systemLanguage tells apart.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese,
		Unknown
	}
}
