/*
 * Declares an empty attribute type in System.Security so code can apply it by that name.
 */
namespace System.Security
{
	internal class SuppressUnmanagedCodeSecurityAttribute : System.Attribute
	{
		public SuppressUnmanagedCodeSecurityAttribute ()
		{
		}
	}
}
