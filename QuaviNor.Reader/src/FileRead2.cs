using QuaviNor.Win32;

namespace QuaviNor
{
	/// <summary>
	/// Adds nothing; a separate type over FileRead1.
	/// </summary>
	public class FileRead2 : FileRead1
	{
	}
} // end namespace QuaviNor
