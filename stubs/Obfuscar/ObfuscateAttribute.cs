// Stand-in for Obfuscar's ObfuscateAttribute: marks a member for the obfuscator and does nothing else.
namespace Obfuscar
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class ObfuscateAttribute : System.Attribute
	{
	}
}
